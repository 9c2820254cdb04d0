/*
 * Checks the menu path from the star map to missions and the gear shop by setting up progress
 * through PlayerPrefs keys and Options statics, then tapping, pressing keys and reading private
 * fields by reflection. It covers locked and unlocked systems and missions, the free-coins alert
 * for each connection option, controller navigation of the mission grid, and shop purchases with
 * the analytics events logged on exit.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class SolarSystemsTests
{
	/// <summary>
	/// A substring match that skips null sprites and null texts, so a prefixed text such as "+50 "
	/// still matches.
	/// </summary>
	static bool Shows(FFontEngine f, string text)
	{
		return f.m_spriteEngine.m_sprites.Any(s => s != null && s.active && s.text != null && s.text.Contains(text));
	}

	/// <summary>
	/// Counts only while a popup is on screen, and only in the notification font.
	/// </summary>
	static bool Popup(string text) { return UiNotifications.popupOnScreen && Shows(UiNotifications.m_fontEngine, text); }

	static SelectMissionButton[] Buttons(MenuMissionsSelectState s) { return Play.Field<SelectMissionButton[]>(s, "m_missionButtons"); }

	[Fact]
	public void StarMapOpensUnlockedSystemsMissionsAndRefusesLockedOnes()
	{
		Play.ToMainMenu();
		// Set before opening the star map so the count it shows is 37; system 2 is opened through
		// its PlayerPrefs key, while system 1 stays locked.
		Options.stat_starCount = 37;
		PlayerPrefs.SetInt("SolarSystemUnlocked2", 1);
		SolarSystemsState state = Play.ToSystems();
		StarMap map = Play.Field<StarMap>(state, "m_starMap");
		Assert.Equal(12, map.systems.Length);
		Assert.True(Shows(Main.m_menuScene.m_fontEngineSmall, "37"));
		Play.Tap(map.systems[1]);
		Assert.True(Play.Logged("Sound: UI_INVALID_01"));
		Assert.Same(state, Play.MenuState);
		Play.Tap(map.systems[2]);
		Assert.IsType<MenuMissionsSelectState>(Play.MenuState);
		Assert.Equal(2, Main.selectedSolarSystem);
		Play.Tap(Play.Field<MissionSelection>(Play.MenuState, "m_missionSelectionScreen").m_headerBar.m_backButton);
		Assert.IsType<SolarSystemsState>(Play.MenuState);
		Play.Key(KeyCode.Escape);
		Assert.IsType<MainMenuState>(Play.MenuState);
	}

	[Theory]
	[InlineData("", 50)]
	[InlineData("--no-video", 0)]
	[InlineData("--offline", 0)]
	public void FreeCoinsShowAnAlertThatHidesTheScreenUntilClosed(string option, int coins)
	{
		// Splitting with RemoveEmptyEntries turns the empty option into no arguments at all.
		Play.ToMainMenu(option.Split(' ', System.StringSplitOptions.RemoveEmptyEntries));
		SolarSystemsState state = Play.ToSystems();
		MenuButton shop = Play.Field<MenuButton>(state, "m_shopButton");
		Play.Tap(Play.Field<MenuButton>(state, "m_adColonyButton"));
		Play.Frames(15);
		// For example, "--offline" gives 0 coins, so the expected text is NEWS_NOCONNECTION_TITLE
		// with no "+50 " prefix.
		StringID text = coins > 0 ? StringID.SHOP_CATEGORY_COINS : option == "--offline" ? StringID.NEWS_NOCONNECTION_TITLE : StringID.ADCOLONY_NO_VIDEO_TEXT;
		Assert.True(Popup((coins > 0 ? "+50 " : "") + Strings.get(text)));
		Assert.Equal(coins, Options.coins);
		// The shop button stays hidden while the alert is up and returns once the first button
		// closes it.
		Assert.False(shop.isVisible);
		Play.Tap(UiNotifications.button1);
		Assert.False(UiNotifications.popupOnScreen);
		Assert.True(shop.isVisible);
		Assert.Same(state, Play.MenuState);
	}

	[Fact]
	public void ControllerWalksTheMissionGridAndStartsTheChosenMission()
	{
		Play.ToMainMenu("--controller");
		// Stars on mission 5 open mission 6, as the lock string in the next test shows.
		PlayerPrefs.SetInt("Stars_0_5", 1);
		Play.Key(KeyCode.JoystickButton0);
		Play.Key(KeyCode.JoystickButton0);
		Assert.IsType<MenuMissionsSelectState>(Play.MenuState);
		Play.Key(KeyCode.UpArrow);
		Assert.Equal("m_backButton", ControllerMapping.selectedButton);
		Play.Key(KeyCode.JoystickButton0);
		Assert.IsType<SolarSystemsState>(Play.MenuState);
		Play.Key(KeyCode.JoystickButton0);
		foreach (KeyCode k in new[] { KeyCode.DownArrow, KeyCode.DownArrow, KeyCode.DownArrow, KeyCode.UpArrow, KeyCode.UpArrow, KeyCode.RightArrow })
			Play.Key(k);
		// From the grid start, three moves down, two up and one right reach button 7, which starts
		// mission 6.
		Assert.Equal("m_missionButtons[7]", ControllerMapping.selectedButton);
		Play.Key(KeyCode.JoystickButton0);
		Play.Frames(2);
		Assert.Same(Main.m_gameScene, Main.m_sceneManager.m_currentScene);
		Assert.Equal(6, Main.selectedMission);
	}

	[Theory]
	[InlineData("", "ooLLLooLLLLLLLL", false)]
	[InlineData("--demo", "ooooooooooooooo", true)]
	[InlineData("--admin", "ooLLLooLLLLLLLL", true)]
	public void MissionsOpenAfterOneWithStarsOrAllInDemoAndAdminStartsLockedOnes(string option, string locks, bool starts)
	{
		Play.ToMainMenu(option.Split(' ', System.StringSplitOptions.RemoveEmptyEntries));
		PlayerPrefs.SetInt("Stars_0_0", 2);
		PlayerPrefs.SetInt("Stars_0_5", 1);
		SelectMissionButton[] buttons = Buttons(Play.ToMissions(0));
		// With stars on missions 0 and 5, missions 0, 1, 5 and 6 open, which is each starred
		// mission and the one after it; "3/45" is 2 + 1 stars.
		Assert.Equal(locks, string.Concat(buttons.Select(b => b.isLocked ? "L" : "o")));
		Assert.True(Shows(Main.m_fontEngineSmall, "3/45"));
		Play.Tap(buttons[2]);
		Play.Frames(2);
		// The invalid sound plays for the locked mission even in admin mode, which still starts
		// it.
		Assert.Equal(option != "--demo", Play.Logged("Sound: UI_INVALID_01"));
		Assert.Equal(starts, Main.m_sceneManager.m_currentScene == Main.m_gameScene);
		Assert.Equal(starts ? 2 : 0, Main.selectedMission);
	}

	static MenuButton[] ShopItems()
	{
		// The shop's buttons live in a private static field, read here by reflection.
		return (MenuButton[])typeof(GearShop).GetField("m_buttons", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).GetValue(null);
	}

	[Theory]
	[InlineData(false, KeyCode.None)]
	[InlineData(true, KeyCode.Escape)]
	[InlineData(true, KeyCode.JoystickButton1)]
	public void GearShopSellsTheNextLevelThenGoesBackWhereItCameFromAndTracksIt(bool fromMissions, KeyCode back)
	{
		Play.ToMainMenu();
		Options.coins = 120;
		// The shop opens by the X key from missions or by the shop button from systems, and must
		// return to that same state object.
		IState from = fromMissions ? Play.ToMissions(0) : Play.ToSystems();
		if (fromMissions)
			Play.Key(KeyCode.X);
		else
			Play.Tap(Play.Field<MenuButton>(from, "m_shopButton"));
		Assert.IsType<MenuGearState>(Play.MenuState);
		Play.Tap(ShopItems()[0]);
		Play.Frames(15);
		Assert.True(Popup(Strings.get(StringID.SHOP_BOUGHT)));
		// Item 0 costs 50 here: 120 − 50 = 70.
		Assert.Equal(70, Options.coins);
		Assert.Equal(1, RabbidItems.getRocketItemLevel(true));
		Play.Tap(UiNotifications.button1);
		if (back == KeyCode.None)
			Play.Tap(GearShop.m_headerBar.m_backButton);
		else
			Play.Key(back);
		Assert.Same(from, Play.MenuState);
		// For example "nextPage=SolarSystemsState"; both events must end with the page the shop
		// returned to.
		string page = "nextPage=" + from.GetType().Name;
		Assert.Contains(Host.Log, l => l.StartsWith("MSDK event SHOP_EXIT timeSpentInShop=") && l.EndsWith(page));
		Assert.Contains(Host.Log, l => l.StartsWith("MSDK event RABBIT_MGMT rocketLevel=1") && l.EndsWith(page));
	}

	[Fact]
	public void GearShopShortOfCoinsSaysSoAndSellsNothingNorLeavesUnderThePopup()
	{
		Play.ToMainMenu();
		Options.coins = 40;
		Play.Tap(Play.Field<MenuButton>(Play.ToSystems(), "m_shopButton"));
		Play.Tap(ShopItems()[1]);
		Play.Frames(15);
		Assert.True(Popup(Strings.get(StringID.SHOP_NOT_ENOUGH_COINS)));
		Assert.Equal(40, Options.coins);
		Assert.Equal(0, RabbidItems.getBatItemLevel(true));
		// Escape closes only the popup; the shop must still be the current state.
		Play.Key(KeyCode.Escape);
		Assert.IsType<MenuGearState>(Play.MenuState);
	}
}
