/*
 * load() builds a UI entity engine, four sprite engines, the rabbid, the camera and the chrono.
 * updateLogic runs the state machine and then the entities, updateVisuals updates each sprite
 * engine and the shared small font, and destroy releases them. The small font engine belongs to
 * Main, so it is cleared rather than destroyed.
 */
using UnityEngine;

// The mission scene: launch, flight, result (unlocks, summary), then back to the menu.
public class GameScene : IScene
{
	public StateMachine m_stateMachine = new StateMachine();
	public IState state_game = new GameState();
	public IState state_summary = new SummaryState();
	public IState state_solarSystemUnlock = new SolarSystemUnlockState();
	public IState state_inGameGear;
	public IState state_tutImage;
	public FEntityEngine m_uiEntityEngine;
	public FSpriteEngine m_uiSpriteEngine;
	public FSpriteEngine m_gameSpriteEngine;
	public FSpriteEngine m_UIBackgroundSpriteEngine;
	public FSpriteEngine m_hudPlanetsSpriteEngine;
	public FlyingRabbid m_flyingRabbid;
	public GameCamera m_gameCamera;
	public GameChrono GameChrono { get; private set; }
	public bool m_lastMissionSucceeded;
	public int m_lastStars;
	public bool m_paused;
	private int m_overlayId;
	private int m_pausedTextId;

	// ------------------------------
	public void load()
	{
		// Cleared here; SummaryState sets it again when the last mission of the last system is
		// won.
		Main.CameFromGameEnd = false;
		m_uiEntityEngine = new FEntityEngine(100, Main.m_uiCam, 8);
		UiNotifications.setEntityEngine(m_uiEntityEngine);
		m_uiSpriteEngine = new FSpriteEngine(ResourcesDataBank.Instance.MenuSheet3Material, Main.m_uiCam, 8, 100, 2048, 2048, false, true);
		m_UIBackgroundSpriteEngine = new FSpriteEngine(ResourcesDataBank.Instance.UiBackgroundSheetMaterial, Main.m_uiCam, 8, 500, 1024, 128, false, true, new Vector3(0f, 0f, 0.1f));
		m_hudPlanetsSpriteEngine = new FSpriteEngine(ResourcesDataBank.Instance.HudSheetMaterial, Main.m_uiCam, 8, 50, 1024, 1024, false, true);
		m_gameSpriteEngine = new FSpriteEngine(ResourcesDataBank.Instance.SpriteSheetMaterial, Main.m_mainCam, 0, 50, 1024, 512, true, true);
		m_overlayId = m_uiSpriteEngine.addSprite(Vector3.zero, FrameData.get(SpriteFrame.POPUP_BLACK_OVERLAY));
		// Made five times the screen size so it covers the view; the overlay and the paused text
		// start hidden through resumeGame below.
		m_uiSpriteEngine.setSpriteDimensions(m_overlayId, Screen.width * 5, Screen.height * 5);
		m_uiSpriteEngine.setSpriteColor(m_overlayId, new Color(0f, 0f, 0f, 0.7f));
		// The PAUSED string is made once on the shared small font, then only shown or hidden.
		m_pausedTextId = Main.m_fontEngineSmall.createString(Strings.get(StringID.PAUSED), Vector3.zero, Main.m_globalSizeScale, FAlign.CENTER, FAlign.CENTER);
		m_flyingRabbid = new FlyingRabbid(m_gameSpriteEngine);
		m_gameCamera = new GameCamera(m_flyingRabbid);
		GameChrono = new GameChrono();
		resumeGame();
		// Clears "firstMusic" and "loopMusic" before the game music starts under "loopMusic".
		AudioStorage.stopMusic();
		AudioStorage.playMusic(HSound.GAME_MUSIC, 1f, "loopMusic", true);
		// Takes effect at the first updateLogic, where GameState.enter runs.
		m_stateMachine.changeState(state_game);
	}

	// ------------------------------
	public void pauseGame()
	{
		m_paused = true;
		m_uiSpriteEngine.setSpriteVisibility(m_overlayId, true);
		Main.m_fontEngineSmall.setStringVisibility(m_pausedTextId, true);
	}

	public void resumeGame()
	{
		m_paused = false;
		// Shared with pause: the overlay and text hide, but m_paused is not touched, so
		// removeDarkOverlay alone does not resume the game.
		removeDarkOverlay();
	}

	public void removeDarkOverlay()
	{
		m_uiSpriteEngine.setSpriteVisibility(m_overlayId, false);
		Main.m_fontEngineSmall.setStringVisibility(m_pausedTextId, false);
	}

	// ------------------------------
	public void updateLogic()
	{
		m_stateMachine.update(true);
		m_uiEntityEngine.update();
	}

	public void updateVisuals()
	{
		m_uiSpriteEngine.update();
		m_UIBackgroundSpriteEngine.update();
		m_hudPlanetsSpriteEngine.update();
		m_gameSpriteEngine.update();
		Main.m_fontEngineSmall.update();
	}

	public void destroy()
	{
		m_stateMachine.destroy();
		m_uiEntityEngine.destroy();
		m_uiSpriteEngine.destroy();
		m_UIBackgroundSpriteEngine.destroy();
		m_hudPlanetsSpriteEngine.destroy();
		m_gameSpriteEngine.destroy();
		Main.m_fontEngineSmall.clear();
		AudioStorage.stopMusic();
	}
}

// The launched rabbid: flies straight while its fuel (seconds) lasts; fuel and speed come from the gear levels.
public class FlyingRabbid
{
	public bool m_hasBeenLaunched;
	public float m_fuel;
	public float m_temperature;
	public float m_speed;
	public float distance;
	private FSpriteEngine m_spriteEngine;
	private int m_spriteId;

	public FlyingRabbid(FSpriteEngine spriteEngine)
	{
		m_spriteEngine = spriteEngine;
		m_spriteId = spriteEngine.addSprite(Vector3.zero, FrameData.get(SpriteFrame.FLYING_RABBID));
		reset();
	}

	public Vector3 position { get { return new Vector3(distance, 0f, 0f); } }

	public void reset()
	{
		m_hasBeenLaunched = false;
		// Fuel is in seconds, 3 plus the rocket item level, and speed is 100 plus 25 per bat
		// level. Example: levels 2 and 1 give 5 s at 125 units a second, about 625 units.
		m_fuel = 3f + RabbidItems.getRocketItemLevel(true);
		m_speed = 100f + 25f * RabbidItems.getBatItemLevel(true);
		distance = 0f;
		m_spriteEngine.setSpritePosition(m_spriteId, position);
	}

	// one frame of flight; false once the fuel is out
	public bool fly()
	{
		// Moves along x only; the sprite follows each frame.
		m_fuel -= Time.deltaTime;
		distance += m_speed * Time.deltaTime;
		m_spriteEngine.setSpritePosition(m_spriteId, position);
		// A remainder up to 0.0001 counts as empty; fuel is then pinned to 0 so the caller's fuel
		// > 0 test stops further flight.
		if (m_fuel > 0.0001f)
		{
			return true;
		}
		m_fuel = 0f;
		return false;
	}
}

// Keeps the main camera on the flying rabbid.
public class GameCamera
{
	private FlyingRabbid m_rabbid;

	public GameCamera(FlyingRabbid rabbid)
	{
		m_rabbid = rabbid;
	}

	public void FollowFlyingRabbit()
	{
		// The camera sits 500 units back on z, level with the rabbid's x.
		Main.m_mainCamTransform.position = m_rabbid.position + new Vector3(0f, 0f, -500f);
	}
}

// Flight time shown at the top of the screen.
public class GameChrono
{
	public float m_time;
	private int m_textId;

	public GameChrono()
	{
		// Placed 20 scaled units below the top edge, in UI coordinates whose origin is the screen
		// centre.
		m_textId = Main.m_fontEngineSmall.createString("0.00", new Vector3(0f, Screen.height * 0.5f - 20f * Main.m_globalSizeScale), 0.5f * Main.m_globalSizeScale, FAlign.CENTER, FAlign.CENTER);
	}

	public void setTime(float time)
	{
		m_time = time;
		// Rewrites the same string sprite instead of adding one; two decimals in the invariant
		// culture, so the separator is always a dot.
		Main.m_fontEngineSmall.createString(m_textId, time.ToString("0.00", System.Globalization.CultureInfo.InvariantCulture), 0.5f * Main.m_globalSizeScale, FAlign.CENTER, FAlign.CENTER);
	}

	public void hide()
	{
		Main.m_fontEngineSmall.setStringVisibility(m_textId, false);
	}

	public void show()
	{
		Main.m_fontEngineSmall.setStringVisibility(m_textId, true);
	}
}
