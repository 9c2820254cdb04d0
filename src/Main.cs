/*
 * Boots the game and then drives it frame by frame. Start fills the static fields that other
 * classes read, such as the scale, cameras, font and sprite engines and scenes, and then hands
 * control to the scene manager on the menu scene. Statics outlive the component, so Start resets
 * the navigation flags and selections each time it runs. Each frame the scene manager updates
 * first and touch and key state is refreshed next. Only then do the current scene and the
 * notification layer run their logic and then their visuals, so input flags read during logic
 * belong to this frame.
 */
using System;
using UnityEngine;

// What the engine starts: sets up the device, the shared engines and both scenes, then runs a frame at a time.
public class Main : MonoBehaviour
{
	public static Camera m_mainCam;
	public static Camera m_uiCam;
	public static Transform m_mainCamTransform;
	public static float m_globalSizeScale = 1f;
	public static float m_realGlobalScale = 1f;
	public static SoundEngine m_soundEngine;
	public static FFontEngine m_fontEngineSmall;
	public static FFontEngine m_fontEngineBig;
	public static FSpriteEngine m_shortCutSpriteEngine;
	public static MenuScene m_menuScene;
	public static GameScene m_gameScene;
	public static SceneManager m_sceneManager;

	public static bool BACK_KEY_PRESSED = false;
	public static bool isAmazonSetTopBox = false;
	public static int selectedSolarSystem = 0;
	public static int selectedMission = 0;
	public static float timeDifference = 0f;
	public static bool CameFromGameEnd = false;
	public static bool cameFromSplash = true;
	public static bool cameFromGameScene = false;

	// Inspector settings
	public bool AdminMode = false;
	public bool DemoMode = false;

	private static Main s_instance = null;

	// ----
	private void Start()
	{
		s_instance = this;
		cameFromSplash = true;
		CameFromGameEnd = false;
		cameFromGameScene = false;
		selectedSolarSystem = 0;
		selectedMission = 0;
		isAmazonSetTopBox = SystemInfo.deviceModel.StartsWith("Amazon AFT");
		// UI sizes are designed for a 320-pixel-high screen: at 720 pixels high the scale is 2.25,
		// which GearShop multiplies into its positions.
		m_globalSizeScale = Screen.height / 320f;
		m_realGlobalScale = m_globalSizeScale;

		// The cameras are created before the engines below, which are given m_uiCam.
		m_mainCam = new GameObject("Main Camera").AddComponent<Camera>();
		m_mainCamTransform = m_mainCam.transform;
		m_uiCam = new GameObject("UI Camera").AddComponent<Camera>();

		Strings.currentLanguage = getLanguage(MSDK.DeviceLanguageCode());
		Config.mobileSDKInitialized = MSDK.Init();
		MSDKTracking.Country = MSDK.DeviceCountryCode();
		MSDKTracking.enteredInMenuTime = DateTime.Now;

		m_soundEngine = new SoundEngine();
		m_fontEngineSmall = new FFontEngine(ResourcesDataBank.Instance.BillyFontMaterial, 800, m_uiCam, 8, false, new FCrop(0, 0, 0, 0), ResourcesDataBank.Instance.BillyFontProperties, Shader.Find("Font_bg"));
		m_fontEngineSmall.setGlobalScale(0.6f);
		m_fontEngineBig = new FFontEngine(ResourcesDataBank.Instance.RabbidsGoHomeFontMaterial, 800, m_uiCam, 8, false, new FCrop(0, 0, 0, 0), ResourcesDataBank.Instance.RabbidsGoHomeFontProperties, Shader.Find("Font_bg"));
		m_fontEngineBig.setGlobalScale(0.75f);
		m_shortCutSpriteEngine = new FSpriteEngine(ResourcesDataBank.Instance.MenuSheet3Material, m_uiCam, 8, 50, 2048, 2048, true, true, new Vector3(0f, 0f, -0.2f));
		UiNotifications.initAndLoadResources();

		m_menuScene = new MenuScene();
		m_gameScene = new GameScene();
		m_sceneManager = new SceneManager();
		// The menu scene is made current here, so the first Update runs the menu.
		m_sceneManager.changeScene(m_menuScene);
	}

	private void Update()
	{
		// The current scene is read only after m_sceneManager.update(), so whichever scene that
		// call leaves current is the one updated this frame.
		m_sceneManager.update();
		FTouchManager.update();
		ControllerMapping.resetInput = false;
		// Set from the Escape key each frame, so it is true only in the frame the key goes down
		// and scenes must check it during their own updateLogic.
		BACK_KEY_PRESSED = Input.GetKeyDown(KeyCode.Escape);
		ControllerMapping.isControllerBackKeyPressed = ControllerMapping.isKeyDown("buttonB", false);

		IScene scene = m_sceneManager.m_currentScene;
		scene.updateLogic();
		UiNotifications.updateLogic();
		scene.updateVisuals();
		UiNotifications.updateVisuals();
		m_shortCutSpriteEngine.update();
	}

	// ----
	private static Language getLanguage(string _code)
	{
		// Codes are matched exactly, so a lowercase "fr" or a null code falls to the default
		// language, and "DE" maps to Language.Ge.
		switch (_code)
		{
			case "FR": return Language.Fr;
			case "IT": return Language.It;
			case "DE": return Language.Ge;
			case "ES": return Language.Sp;
			case "PT": return Language.Br;
			case "ZH": return Language.CHI;
			case "JA": return Language.JPN;
			case "KO": return Language.KOR;
			case "RU": return Language.RUS;
			default: return Strings.DefaultLanguage;
		}
	}

	public static bool IsDemoModeEnabled()
	{
		// False until a Main has run Start, since s_instance is only set there.
		return s_instance != null && s_instance.DemoMode;
	}

	public static void ShowControllerShortcuts(bool _show)
	{
		// Sprites not flagged active are skipped, so inactive slots keep whatever visibility they
		// had.
		for (int i = 0; i < m_shortCutSpriteEngine.m_sprites.Length; i++)
		{
			if (m_shortCutSpriteEngine.m_sprites[i].active)
			{
				m_shortCutSpriteEngine.setSpriteVisibility(i, _show);
			}
		}
	}

	// Switches the music on or off; back on, the menu music starts again (only the menu offers the switch)
	public static void toggleMusic(bool _inGame)
	{
		Options.pref_musicOn = !Options.pref_musicOn;
		if (!Options.pref_musicOn)
		{
			AudioStorage.stopMusic();
		}
		else
		{
			AudioStorage.playFirstMusic(HSound.BIGBANG_MAIN_FULLMIX, HSound.CHILI_WITHOUTVOCALS_01, 1f, "firstMusic");
		}
	}

	public static void toggleSounds()
	{
		// The setter writes and saves the flipped value to PlayerPrefs at once.
		Options.pref_soundsOn = !Options.pref_soundsOn;
	}

	public static void UpdateCameraFarClipPlane(float _distance)
	{
		// Needs Start to have run first, as m_mainCam is created there.
		m_mainCam.farClipPlane = _distance;
	}
}
