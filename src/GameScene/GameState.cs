/*
 * GameState builds the pause and reset buttons and the launch text on enter, then each frame
 * handles reset, pause toggle, launch and flight in that order; when fly() reports no fuel it
 * records the stars and switches to the unlock state. SummaryState shows the result and, on input,
 * sends the scene manager back to the menu scene once.
 */
using UnityEngine;

// The flight: a tap or A launches the rabbid; when its fuel is out the result is recorded.
public class GameState : State
{
	public MenuButton m_pauseButton;
	public MenuButton m_resetButton;
	public BoostPanel m_boostPanel;
	private GameScene m_scene;
	private int m_tapTextId;

	// ------------------------------
	public override void enter(IStatedObject _parent)
	{
		m_scene = Main.m_gameScene;
		float s = Main.m_globalSizeScale;
		// Top-right corner, 30 scaled units in; the reset button sits 60 scaled units left of the
		// pause button.
		Vector2 pos = new Vector2(Screen.width * 0.5f - 30f * s, Screen.height * 0.5f - 30f * s);
		m_pauseButton = new MenuButton(FrameData.get(SpriteFrame.GAME_PAUSE_BUTTON), pos, 0.5f, m_scene.m_uiEntityEngine, m_scene.m_uiSpriteEngine, FAlign.CENTER, FAlign.CENTER, false);
		// On a set-top box the pause button is hidden; the back key still toggles pause.
		m_pauseButton.setVisibility(!Main.isAmazonSetTopBox);
		m_resetButton = new MenuButton(FrameData.get(SpriteFrame.GAME_RESET_BUTTON), pos - new Vector2(60f * s, 0f), 0.5f, m_scene.m_uiEntityEngine, m_scene.m_uiSpriteEngine, FAlign.CENTER, FAlign.CENTER, false);
		m_tapTextId = Main.m_fontEngineSmall.createString(Strings.get(StringID.TAP_TO_LAUNCH), new Vector3(0f, -80f * s), 0.6f * s, FAlign.CENTER, FAlign.CENTER);
		restart();
	}

	private void restart()
	{
		m_scene.resumeGame();
		m_scene.m_flyingRabbid.reset();
		m_scene.GameChrono.setTime(0f);
		m_scene.GameChrono.show();
		Main.m_fontEngineSmall.setStringVisibility(m_tapTextId, true);
	}

	// ------------------------------
	public override void execute()
	{
		FlyingRabbid rabbid = m_scene.m_flyingRabbid;
		m_scene.m_gameCamera.FollowFlyingRabbit();
		// Reset is checked first and wins over pause in the same frame; it also resumes a paused
		// game.
		if (m_resetButton.wasReleased)
		{
			restart();
			return;
		}
		if (m_pauseButton.wasReleased || Main.BACK_KEY_PRESSED)
		{
			if (m_scene.m_paused)
			{
				m_scene.resumeGame();
			}
			else
			{
				m_scene.pauseGame();
			}
			return;
		}
		// While paused or with a popup open there is no launch and no flight, so the chrono and
		// the rabbid stand still.
		if (m_scene.m_paused || UiNotifications.popupOnScreen)
		{
			return;
		}
		if (!rabbid.m_hasBeenLaunched)
		{
			int touchId = FTouchManager.getFirstTouchId(TouchPhase.Began);
			// A touch that begins on either button does not launch; A is ignored while
			// ControllerMapping.resetInput is set.
			if ((touchId >= 0 && !m_pauseButton.isInside(FTouchManager.getTouch(touchId).position) && !m_resetButton.isInside(FTouchManager.getTouch(touchId).position)) || ControllerMapping.isKeyDown("buttonA", true))
			{
				rabbid.m_hasBeenLaunched = true;
				Main.m_soundEngine.playSound(AudioStorage.get(HSound.ROCKET_LAUNCH), 1f, false);
				Main.m_fontEngineSmall.setStringVisibility(m_tapTextId, false);
			}
		}
		else if (rabbid.m_fuel > 0f)
		{
			// The chrono advances by the frame time, the same time fly() spends as fuel.
			m_scene.GameChrono.setTime(m_scene.GameChrono.m_time + Time.deltaTime);
			if (!rabbid.fly())
			{
				m_scene.m_lastStars = Missions.recordResult(Main.selectedSolarSystem, Main.selectedMission, rabbid.distance);
				// Any star counts as success; the summary text and CameFromGameEnd depend on it.
				m_scene.m_lastMissionSucceeded = m_scene.m_lastStars > 0;
				m_scene.m_stateMachine.changeState(m_scene.state_solarSystemUnlock);
			}
		}
	}

	public override void exit()
	{
		m_pauseButton.destroy();
		m_resetButton.destroy();
		Main.m_fontEngineSmall.setStringVisibility(m_tapTextId, false);
	}
}

// In-game boost shop panel (UiNotifications checks it; not opened in this version).
public class BoostPanel
{
	public bool IsShown;
}

// The result: stars and distance; a tap, A or back returns to the menu.
public class SummaryState : State
{
	private GameScene m_scene;
	private bool m_leaving;

	public override void enter(IStatedObject _parent)
	{
		m_scene = Main.m_gameScene;
		m_leaving = false;
		float s = Main.m_globalSizeScale;
		FSpriteEngine sprites = m_scene.m_uiSpriteEngine;
		FFontEngine font = Main.m_fontEngineSmall;
		sprites.setSpriteScale(sprites.addSprite(Vector3.zero, FrameData.get(SpriteFrame.SUMMARY_BG)), 0.5f * s);
		font.createString(Strings.get(m_scene.m_lastMissionSucceeded ? StringID.MISSION_COMPLETE : StringID.MISSION_FAILED), new Vector3(0f, 80f * s), 0.8f * s, FAlign.CENTER, FAlign.CENTER);
		for (int i = 0; i < 3; i++)
		{
			// Three stars sit at -50, 0 and 50 scaled units; the first m_lastStars of them are
			// full.
			int id = sprites.addSprite(new Vector3((i - 1) * 50f * s, 30f * s), FrameData.get(i < m_scene.m_lastStars ? SpriteFrame.STAR_FULL : SpriteFrame.STAR_EMPTY));
			sprites.setSpriteScale(id, 0.5f * s);
		}
		// The distance is truncated toward zero to whole units.
		font.createString(Strings.get(StringID.DISTANCE) + " " + (int)m_scene.m_flyingRabbid.distance, new Vector3(0f, -20f * s), 0.5f * s, FAlign.CENTER, FAlign.CENTER);
		font.createString(Strings.get(StringID.TAP_TO_CONTINUE), new Vector3(0f, -80f * s), 0.5f * s, FAlign.CENTER, FAlign.CENTER);
	}

	public override void execute()
	{
		// m_leaving ensures the scene change is asked for only once, since it takes effect only at
		// the next frame start.
		if (m_leaving || !(FTouchManager.getFirstTouchId(TouchPhase.Began) >= 0 || ControllerMapping.isKeyDown("buttonA", true) || Main.BACK_KEY_PRESSED))
		{
			return;
		}
		m_leaving = true;
		// Only success on the last mission of the last solar system marks the game end; anything
		// else marks a normal return from the game scene.
		if (m_scene.m_lastMissionSucceeded && Main.selectedSolarSystem == SolarSystems.systems.Length - 1 && Main.selectedMission == Missions.missionCount - 1)
		{
			Main.CameFromGameEnd = true;
		}
		else
		{
			Main.cameFromGameScene = true;
		}
		Main.m_sceneManager.changeScene(Main.m_menuScene);
	}

	public override void exit()
	{
	}
}
