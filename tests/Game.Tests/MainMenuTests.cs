/*
 * Reaches the menu's buttons and submenus through their private field names with Play.Field, then
 * acts on them with taps, keys and frames. Results are read from Options, PlayerPrefs, the popup
 * state, the controller selection and log lines. Popups are answered through Answer, which waits
 * 15 frames before its tap. Each test starts from Play.ToMainMenu, whose flags pick an offline
 * device, a controller, a TV or a screen size.
 */
using UnityEngine;
using Xunit;

// The main menu's buttons and submenus, tapped or keyed as a player would.
public class MainMenuTests
{
	static MenuButton Button(string name) { return Play.Field<MenuButton>(Play.MenuState, name); }

	/// <summary>
	/// The MenuButton sits in m_button; the field itself is null when the button is absent, as with
	/// controller help without a controller.
	/// </summary>
	static TitleScreenSubmenu.TitleScreenSubmenuButton Sub(string name)
	{
		return Play.Field<TitleScreenSubmenu.TitleScreenSubmenuButton>(Play.MenuState, name);
	}

	// The OFF image shows over the toggle
	static bool Off(string name)
	{
		// The OFF image only counts when active and within 20 pixels vertically of the toggle's
		// entity, so another row's OFF image does not match.
		MenuButton b = Sub(name).m_button;
		Vector3 p = b.m_entityEngine.m_entities[b.entityId].position;
		return System.Array.Exists(b.m_spriteEngine.m_sprites, s => s.active && s.frame.Equals(FrameData.get(SpriteFrame.TS_OFF)) && Mathf.Abs(s.globalPos.y - p.y) < 20f);
	}

	static TitleScreenSubmenu Submenu(string name) { return Play.Field<TitleScreenSubmenu>(Play.MenuState, name); }

	static float LogoRotation()
	{
		MainMenuState menu = (MainMenuState)Play.MenuState;
		// The logo's rotation: -60 with the options open, 10 with them closed.
		return menu.SpriteEngine.m_sprites[menu.LogoSpriteId].rotation;
	}

	[Fact]
	public void PlayOpensTheSolarSystems()
	{
		Play.ToMainMenu();
		Play.Tap(Button("m_playButton"));
		Assert.IsType<SolarSystemsState>(Play.MenuState);
		Assert.True(Play.Logged("State: MainMenuState -> SolarSystemsState"));
	}

	[Fact]
	public void OptionsOpenAndCloseTurningTheLogo()
	{
		Play.ToMainMenu();
		Play.Tap(Button("m_optionButton"));
		Play.Frames(10);
		Assert.True(Submenu("m_optionsSubmenu").IsVisible);
		Assert.Equal(-60f, LogoRotation(), 1);
		Play.Tap(Button("m_optionButton"));
		Play.Frames(10);
		Assert.False(Submenu("m_optionsSubmenu").IsVisible);
		Assert.Equal(10f, LogoRotation(), 1);
		// With the submenu closed the tap leaves the sound on.
		Play.Tap(Sub("m_sfxToggleButton").m_button);
		Assert.True(Options.pref_soundsOn);
	}

	[Fact]
	public void SfxAndMusicTogglesSwitchTheSoundKeepTheSettingAndShowOff()
	{
		Play.ToMainMenu();
		Play.Tap(Button("m_optionButton"));
		Play.Tap(Sub("m_sfxToggleButton").m_button);
		Play.Tap(Sub("m_musicToggleButton").m_button);
		Assert.False(Options.pref_soundsOn);
		Assert.False(Options.pref_musicOn);
		// Default 1 for a missing key, so 0 shows the off setting was saved.
		Assert.Equal(0, PlayerPrefs.GetInt("pref_soundsOn", 1));
		Assert.Equal(0, PlayerPrefs.GetInt("pref_musicOn", 1));
		Assert.True(Off("m_sfxToggleButton") && Off("m_musicToggleButton"));
		// Cleared so the next check only sees the option tap, which must be silent with SFX off.
		Play.ClearLog();
		Play.Tap(Button("m_optionButton"));
		Assert.False(Play.Logged("Sound: "));
		Play.Tap(Button("m_optionButton"));
		Play.Tap(Sub("m_sfxToggleButton").m_button);
		Play.Tap(Sub("m_musicToggleButton").m_button);
		// Turning SFX back on clicks and turning music on restarts the menu music.
		Assert.True(Play.Logged("Sound: BUTTON_CLICK"));
		Assert.True(Play.Logged("Music: BIGBANG_MAIN_FULLMIX"));
		Assert.False(Off("m_sfxToggleButton") || Off("m_musicToggleButton"));
	}

	[Fact]
	public void ParentalLockTurnsOffOnlyAfterTheQuestionAndOnAtOnce()
	{
		Play.ToMainMenu();
		Assert.True(Options.ParentalLock);
		Play.Tap(Button("m_optionButton"));
		Play.Tap(Sub("m_parentalLockToggleButton").m_button);
		// Turning the lock off asks first and keeps it on until button2 answers.
		Assert.Equal(PopupType.Question, UiNotifications.popupType);
		Assert.True(Options.ParentalLock);
		Play.Frames(15);
		Play.Tap(UiNotifications.button2);
		Assert.False(Options.ParentalLock);
		Assert.True(Off("m_parentalLockToggleButton"));
		Play.Tap(Button("m_optionButton"));
		// Turning it back on takes effect at once, with no popup.
		Play.Tap(Sub("m_parentalLockToggleButton").m_button);
		Assert.False(UiNotifications.popupOnScreen);
		Assert.True(Options.ParentalLock);
		Assert.False(Off("m_parentalLockToggleButton"));
	}

	static void Answer(MenuButton popupButton)
	{
		Play.Frames(15);
		Play.Tap(popupButton);
	}

	[Fact]
	public void RabbidsTvAsksFirstWhenLockedThenOpensTheTvWithItsEvent()
	{
		Play.ToMainMenu();
		Play.Tap(Button("m_tvButton"));
		Assert.Equal(PopupType.Question, UiNotifications.popupType);
		// button1 declines: no popup is left and no address is opened.
		Answer(UiNotifications.button1);
		Assert.False(UiNotifications.popupOnScreen);
		Assert.False(Play.Logged("OpenURL"));
		Play.Frames(10);
		Play.Tap(Button("m_tvButton"));
		// button2 accepts, sending the tracking event and opening the address once.
		Answer(UiNotifications.button2);
		Assert.True(Play.Logged("MSDK event VIRALITY media=Rabbids TV action=Launching Rabbids On TV"));
		Assert.Equal(1, Play.Count("OpenURL: http://www.tvchannel.example"));
		// With the lock off the TV opens straight away, for the second time.
		Options.ParentalLock = false;
		Play.Frames(10);
		Play.Tap(Button("m_tvButton"));
		Assert.False(UiNotifications.popupOnScreen);
		Assert.Equal(2, Play.Count("OpenURL: http://www.tvchannel.example"));
	}

	[Fact]
	public void NewsAsksFirstWhenLockedThenShowsTheWebNews()
	{
		Play.ToMainMenu();
		Play.Tap(Button("m_newsButton"));
		Assert.Equal(PopupType.Question, UiNotifications.popupType);
		Assert.False(Play.Logged("Cross promotion: web news"));
		Answer(UiNotifications.button2);
		Assert.True(Play.Logged("Cross promotion: web news"));
	}

	[Fact]
	public void GoogleButtonOfflineOnlyToastsThenOnlineItsPopupSignsInAndTheButtonHides()
	{
		Play.ToMainMenu("--offline");
		// Offline, the tap only toasts, and no popup follows within 15 frames.
		Play.Tap(Button("m_googleServices"));
		Assert.True(Play.Logged("Toast: "));
		Play.Frames(15);
		Assert.False(UiNotifications.popupOnScreen);
		Play.ToMainMenu();
		Play.Tap(Button("m_googleServices"));
		Assert.False(Play.Logged("Toast: "));
		// Online there is no toast; button1 on the popup signs in, and two frames later the button
		// is hidden.
		Answer(UiNotifications.button1);
		Assert.True(GoogleServicesPlugin.playerLoggedIn);
		Play.Frames(2);
		Assert.False(Button("m_googleServices").isVisible);
	}

	[Fact]
	public void OlderGoogleButtonFitsATallImageToAPortraitScreen()
	{
		Play.ToMainMenu("--screen", "720x1280");
		// A UiButton added directly on a new object, in a 720x1280 portrait screen, with a 100x200
		// texture and one frame to set itself up.
		UiButton button = new GameObject("Google").AddComponent<UiButton>();
		button.btnTexture = new Texture2D(100, 200);
		Play.Frames(1);
		Vector2 size = button.renderer.material.mainTextureScale;
		Assert.Equal((1.125f, 1f), (size.x, size.y));
	}

	[Fact]
	public void MiscPanelsAskToSignInFirstThenOpen()
	{
		Play.ToMainMenu();
		Play.Tap(Button("m_miscButton"));
		Assert.True(Submenu("m_miscSubmenu").IsVisible);
		// The first tap only signs in; once signed in, each button opens its panel.
		Play.Tap(Sub("m_achievementButton").m_button);
		Assert.True(Play.Logged("Google sign-in: signed in"));
		Assert.False(Play.Logged("Google achievements panel"));
		Play.Tap(Sub("m_achievementButton").m_button);
		Play.Tap(Sub("m_leaderboardButton").m_button);
		Assert.True(Play.Logged("Google achievements panel"));
		Assert.True(Play.Logged("Google leaderboards panel"));
	}

	[Fact]
	public void InfoOpensInfoAndControllerHelpIsThereOnlyWithAController()
	{
		Play.ToMainMenu();
		// Without --controller the help button field is null.
		Assert.Null(Sub("m_controllerHelpButton"));
		Play.Tap(Button("m_optionButton"));
		Play.Tap(Sub("m_infoButton").m_button);
		Assert.IsType<InfoState>(Play.MenuState);
		Play.ToMainMenu("--controller");
		Play.Tap(Button("m_optionButton"));
		Play.Tap(Sub("m_controllerHelpButton").m_button);
		Assert.IsType<MenuControllerHelpState>(Play.MenuState);
	}

	[Fact]
	public void BackClosesTheSubmenuElseAsksToExitAndOkQuits()
	{
		Play.ToMainMenu();
		Play.Tap(Button("m_optionButton"));
		// Back first closes the open submenu without asking; the next back asks to exit, and
		// button1 cancels.
		Play.Key(KeyCode.Escape);
		Assert.False(Submenu("m_optionsSubmenu").IsVisible);
		Assert.False(UiNotifications.popupOnScreen);
		Play.Key(KeyCode.Escape);
		Assert.Equal(PopupType.ExitConfirmation, UiNotifications.popupType);
		Answer(UiNotifications.button1);
		Play.Frames(10);
		Assert.False(UiNotifications.popupOnScreen);
		Assert.IsType<MainMenuState>(Play.MenuState);
		// Back while the exit popup is up closes it without quitting; a later back opens it again
		// and button2 quits.
		Play.Key(KeyCode.Escape);
		Play.Frames(15);
		Play.Key(KeyCode.Escape);
		Assert.False(UiNotifications.popupOnScreen);
		Play.Frames(10);
		Play.Key(KeyCode.Escape);
		Answer(UiNotifications.button2);
		Assert.True(Play.Logged("Application.Quit"));
	}

	// On a phone the d-pad passes news and TV on its way to the options; a TV has neither
	[Theory]
	[InlineData(false, new[] { "m_newsButton", "m_tvButton", "m_optionButton" })]
	[InlineData(true, new[] { "m_optionButton" })]
	public void ControllerDpadAndAReachTheSfxToggleAndBBacksOutThenCancelsTheExit(bool tv, string[] leftwards)
	{
		Play.ToMainMenu(tv ? new[] { "--controller", "--tv" } : new[] { "--controller" });
		foreach (string button in leftwards)
		{
			// Each LeftArrow must land on the next name in leftwards.
			Play.Key(KeyCode.LeftArrow);
			Assert.Equal(button, ControllerMapping.selectedButton);
		}
		// A opens the options; UpArrow then A turns SFX off.
		Play.Key(KeyCode.JoystickButton0);
		Assert.True(Submenu("m_optionsSubmenu").IsVisible);
		Play.Key(KeyCode.UpArrow);
		Play.Key(KeyCode.JoystickButton0);
		Assert.False(Options.pref_soundsOn);
		// B closes the submenu, and a second B opens the exit popup.
		Play.Key(KeyCode.JoystickButton1);
		Assert.False(Submenu("m_optionsSubmenu").IsVisible);
		Play.Key(KeyCode.JoystickButton1);
		Assert.Equal(PopupType.ExitConfirmation, UiNotifications.popupType);
		Play.Frames(15);
		// RightArrow selects button1; B then cancels the popup and puts the selection back on
		// m_playButton.
		Play.Key(KeyCode.RightArrow);
		Assert.Equal("button1", ControllerMapping.selectedButton);
		Play.Key(KeyCode.JoystickButton1);
		Assert.False(UiNotifications.popupOnScreen);
		Assert.Equal("m_playButton", ControllerMapping.selectedButton);
		Play.Frames(10);
		Play.Key(KeyCode.JoystickButton1);
		Play.Frames(15);
		// A on the reopened popup's first selection, without moving, quits.
		Play.Key(KeyCode.JoystickButton0);
		Assert.True(Play.Logged("Application.Quit"));
	}
}
