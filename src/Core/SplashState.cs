/*
 * Shows the splash logo on the title-screen sprite engine when entered, counts execute() calls
 * down, then asks the menu scene's state machine for the main menu; exit() removes the logo.
 */
using UnityEngine;

// The splash at launch: the logo for a moment, then the main menu.
public class SplashState : State
{
	private const int SPLASH_FRAMES = 45;
	private int m_timer = 0;
	private int m_logoSpriteId = -1;

	public override void enter(IStatedObject _parent)
	{
		m_timer = SPLASH_FRAMES;
		FSpriteEngine engine = Main.m_menuScene.m_titleScreenSpriteEngine;
		m_logoSpriteId = engine.addSprite(Vector3.zero, FrameData.get(SpriteFrame.SPLASH_LOGO));
		engine.setSpriteScale(m_logoSpriteId, 0.5f * Main.m_globalSizeScale);
	}

	public override void execute()
	{
		// With 45 frames, the change is first asked for on the 46th execute.
		m_timer--;
		if (m_timer < 0)
		{
			Main.m_menuScene.m_stateMachine.changeState(Main.m_menuScene.state_mainMenu);
		}
	}

	public override void exit()
	{
		Main.m_menuScene.m_titleScreenSpriteEngine.removeSprite(m_logoSpriteId);
	}
}
