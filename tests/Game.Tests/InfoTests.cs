/*
 * Opens the info and controller help screens from the options submenu and checks the credit
 * scroll, each way back, the privacy page chosen from country and language, and the controller
 * image chosen from the language.
 */
using UnityEngine;
using Xunit;

public class InfoTests
{
	// Opens the options submenu, then one of its buttons
	static void openOption(string p_button)
	{
		// Waits 10 frames after each tap before the next.
		Play.Tap(Play.Field<MenuButton>(Play.MenuState, "m_optionButton"));
		Play.Frames(10);
		Play.Tap(Play.Field<TitleScreenSubmenu.TitleScreenSubmenuButton>(Play.MenuState, p_button).m_button);
		Play.Frames(10);
	}

	[Fact]
	public void InfoScrollsTheCreditsAndEachBackWayReturnsToTheMainMenu()
	{
		Play.ToMainMenu();
		// KeyCode.None stands for tapping the header bar's back button; the other two are pressed
		// as keys.
		foreach (KeyCode back in new[] { KeyCode.None, KeyCode.Escape, KeyCode.JoystickButton1 })
		{
			openOption("m_infoButton");
			InfoState info = Assert.IsType<InfoState>(Play.MenuState);
			CreditScroller credits = Play.Field<CreditScroller>(info, "m_creditsScroller");
			float y = Main.m_menuScene.m_bgEntityEngine.m_entities[credits.m_entityId].position.y;
			Play.Frames(30);
			// The credits entity must have moved up within 30 frames.
			Assert.True(Main.m_menuScene.m_bgEntityEngine.m_entities[credits.m_entityId].position.y > y);
			Assert.Contains(Main.m_fontEngineSmall.m_spriteEngine.m_sprites, s => s.active && s.text != null && s.text.Contains("The Rabbid Launch Team"));
			if (back == KeyCode.None)
				Play.Tap(Play.Field<MenuHeaderBar>(info, "m_headerBar").m_backButton);
			else
				Play.Key(back);
			Assert.IsType<MainMenuState>(Play.MenuState);
		}
	}

	[Theory]
	[InlineData("US", "EN", false, "PrivacyPolicyUS")]
	[InlineData("BE", "FR", false, "PrivacyPolicyFRBE")]
	[InlineData("CA", "EN", true, "PrivacyPolicyENCA")]
	[InlineData("XX", "EN", false, "PrivacyPolicyDEFAULT")]
	public void PrivacyButtonOpensTheCountrysAddressOnceAnAdultApproves(string p_country, string p_language, bool p_r1, string p_page)
	{
		Play.ToMainMenu("--country", p_country, "--language", p_language, "--controller");
		openOption("m_infoButton");
		// With a controller, only the CA row opens the policy with JoystickButton5; the others tap
		// m_policyButton.
		if (p_r1)
			Play.Key(KeyCode.JoystickButton5);
		else
			Play.Tap(Play.Field<MenuButton>(Play.MenuState, "m_policyButton"));
		Play.Frames(15);
		// Nothing opens before the question popup is answered; button2 approves and opens exactly
		// one address.
		Assert.False(Play.Logged("OpenURL"));
		Play.Tap(UiNotifications.button2);
		Assert.True(Play.Logged("OpenURL: http://links.example/?a=" + p_page));
		Assert.Equal(1, Play.Count("OpenURL"));
	}

	[Fact]
	public void NoPrivacyButtonOnAnAmazonSetTopBox()
	{
		Play.ToMainMenu("--amazon");
		openOption("m_infoButton");
		Assert.Null(Play.Field<MenuButton>(Play.MenuState, "m_policyButton"));
		// With --amazon the button field is null, and pressing R brings up no popup either.
		Play.Key(KeyCode.R);
		Play.Frames(15);
		Assert.False(UiNotifications.popupOnScreen);
	}

	[Fact]
	public void ControllerHelpShowsTheImageOfTheDeviceLanguageThenGoesBack()
	{
		string[] codes = { "EN", "FR", "IT", "DE", "ES", "PT", "ZH", "JA", "KO", "RU" };
		// Most suffixes differ from the code they pair with, e.g. DE gives GE and JA gives JPN.
		string[] images = { "EN", "FR", "IT", "GE", "SP", "BR", "CHI", "JPN", "KOR", "RUS" };
		for (int i = 0; i < codes.Length; i++)
		{
			Play.ToMainMenu("--controller", "--language", codes[i]);
			openOption("m_controllerHelpButton");
			GameObject image = Play.Field<GameObject>(Assert.IsType<MenuControllerHelpState>(Play.MenuState), "m_controllerImage");
			Assert.Equal("ControllerHelpMaterial_" + images[i], image.GetComponent<Renderer>()?.material.name);
			Play.Key(KeyCode.Escape);
			Assert.IsType<MainMenuState>(Play.MenuState);
			// After going back the image object reads false, so it has been destroyed.
			Assert.False(image);
		}
	}
}
