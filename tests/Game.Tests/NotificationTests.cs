/*
 * Drives the game through the Play helpers (launch options, frames, taps, keys, the host log) and
 * checks popup notifications: localized texts, a ten-item queue shown in order, the callback
 * before display and on removal, closing by buttons and back keys, and text that stays until an
 * action completes. It also checks that the two share managers post to the wall only once online
 * and connected. The tests share static state in UiNotifications, which Play.Launch resets, and
 * the managers' static instances, which forgetManagers clears. Most checks wait 15 frames for a
 * queued popup to reach the screen.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

public class NotificationTests
{
	/// <summary>
	/// Exact match on any active sprite of the notification font engine, so a popup text carrying a
	/// prefix or suffix would not count.
	/// </summary>
	static bool Shows(string p_text)
	{
		return UiNotifications.m_fontEngine.m_spriteEngine.m_sprites.Any(s => s.active && s.text == p_text);
	}

	// The share managers outlive Host.Reset in their static instance; their GameObject does not
	static void forgetManagers()
	{
		// Clearing the static field by reflection makes the next Instance build a fresh manager
		// whose GameObject exists in the relaunched game; a renamed field makes GetField return
		// null and this line throw.
		foreach (Type t in new[] { typeof(FacebookShareManager), typeof(AvatarSharingManager) })
			t.GetField("s_instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
	}

	/// <summary>
	/// Each type is raised through the call it needs, and only the generic branch passes p_callback
	/// on; every branch ends by waiting and asserting the popup is on screen.
	/// </summary>
	static void show(PopupType p_type, Popup.CallbackDelegate p_callback = null)
	{
		if (p_type == PopupType.GreetingImage)
			UiNotifications.addGreeting("Tutorial/Greeting");
		else if (p_type == PopupType.LevelUnlock)
		{
			// raised in the game scene, which holds the planet images
			Main.m_sceneManager.changeScene(Main.m_gameScene);
			// A few frames let the scene change settle before the unlock notification is added.
			Play.Frames(5);
			UiNotifications.addLevelUnlockNotification("Unlocked", 3);
		}
		else if (p_type == PopupType.TextWhileActionNotCompleted)
			UiNotifications.AddTextUntilActionCompleted("Touch", PopupAction.Touch);
		else
			UiNotifications.addPopupNotification(p_type, "", "Text", "b1", "b2", PopupAction.None, false, null, null, p_callback);
		// Fifteen frames is the wait used throughout for a queued popup to appear.
		Play.Frames(15);
		Assert.True(UiNotifications.popupOnScreen);
	}

	[Fact]
	public void ExitPopupShowsTheDeviceLanguageTexts()
	{
		// The FR option makes French the device language, so both the exit popup and Strings.get
		// must return French text.
		Play.ToMainMenu("--language", "FR");
		Play.Key(KeyCode.Escape);
		Play.Frames(15);
		Assert.Equal(PopupType.ExitConfirmation, UiNotifications.popupType);
		Assert.True(Shows("Veux-tu vraiment quitter ?"));
		Assert.Equal("Quitter", Strings.get("EXIT"));
	}

	[Fact]
	public void EveryStringHasATextInEveryLanguage()
	{
		// GetValueOrDefault yields null for a missing entry, which IsNullOrWhiteSpace rejects like
		// a blank one; the message names the language and string pair that failed.
		foreach (Language l in Enum.GetValues<Language>())
			foreach (StringID id in Enum.GetValues<StringID>())
				Assert.False(string.IsNullOrWhiteSpace(StringTable.strings[l].GetValueOrDefault(id)), l + " " + id);
	}

	[Fact]
	public void FacebookConnectsOnceOnlineAndStartedAndPostsOnlyOnceConnectedAndOnline()
	{
		Play.ToMainMenu("--offline");
		forgetManagers();
		FacebookShareManager fb = FacebookShareManager.Instance;
		// The first post is requested while still offline, so it must wait rather than be lost.
		fb.OnMsdkInitialized();
		fb.publishOnFacebookWall("Hello", "sdcard/ScreenShot.png");
		Play.Frames(5);
		Assert.False(fb.ConnectedToFacebook);
		// With the flag cleared, turning the internet on alone must not connect (checked next).
		Config.mobileSDKInitialized = false;
		Host.Internet = true;
		Play.Frames(5);
		Assert.False(fb.ConnectedToFacebook);
		Config.mobileSDKInitialized = true;
		// One frame after the SDK flag is set is not yet enough to connect or post; five more are.
		Play.Frames(1);
		Assert.False(fb.ConnectedToFacebook);
		Assert.False(Play.Logged("MSDK wall post"));
		Play.Frames(5);
		Assert.True(fb.ConnectedToFacebook);
		Assert.True(Play.Logged("MSDK wall post: Hello"));
		// The id is the last character of the newest requestId line, passed as a char to
		// Wall_StatusPublish.
		char id = Host.Log.Last(l => l.StartsWith("Facebook publish requestId")).Last();
		Assert.Equal(MSDK.msdk_Status.NONE, MSDK.Wall_StatusPublish(id));
		Assert.False(Play.Logged("failure"));

		// A post made offline after connecting is held until the internet returns, then sent.
		Host.Internet = false;
		fb.publishOnFacebookWall("Offline", "sdcard/ScreenShot.png");
		Play.Frames(5);
		Assert.False(Play.Logged("MSDK wall post: Offline"));
		Host.Internet = true;
		Play.Frames(5);
		Assert.True(Play.Logged("MSDK wall post: Offline"));
	}

	[Fact]
	public void AvatarSharingMovesTheScreenshotToTheSdcardThenPostsIt()
	{
		Play.ToMainMenu();
		forgetManagers();
		// Nothing is posted until the screenshot file exists; then it is moved, so the source is
		// gone and the bytes reappear under the device's sdcard, and posted exactly once.
		AvatarSharingManager.Instance.ShareAvatar();
		Play.Frames(5);
		Assert.False(Play.Logged("MSDK wall post"));
		string shot = Application.persistentDataPath + "/ScreenShot.png";
		File.WriteAllBytes(shot, new byte[] { 7 });
		Play.Frames(10);
		Assert.False(File.Exists(shot));
		Assert.Equal(new byte[] { 7 }, File.ReadAllBytes(Path.Combine(Host.DeviceRoot, "sdcard", "ScreenShot.png")));
		Assert.Equal(1, Play.Count("MSDK wall post: Test message"));
	}

	[Fact]
	public void QueueKeepsTenPopupsAndShowsThemInOrderAfterAPause()
	{
		Play.ToMainMenu();
		// Of 11 adds, indices 0 to 9 return a value of at least 0 and the eleventh returns a
		// negative one, so the queue holds ten.
		for (int i = 0; i < 11; i++)
			Assert.Equal(i < 10, UiNotifications.addPopupNotification(PopupType.Alert, null, "Alert " + i, "b1", null) >= 0);
		Play.Frames(15);
		for (int i = 0; i < 10; i++)
		{
			Assert.True(Shows("Alert " + i));
			// Tapping the first button removes the popup within five frames; the next one appears
			// only after the following pause.
			Play.Tap(UiNotifications.button1);
			Play.Frames(5);
			Assert.False(UiNotifications.popupOnScreen);
			Play.Frames(15);
		}
		Assert.False(UiNotifications.popupOnScreen);
	}

	[Fact]
	public void CallbackRunsBeforeDisplayAndOnRemovalWithTheClickedButton()
	{
		Play.ToMainMenu();
		List<string> calls = new List<string>();
		// The callback's bool is true when called before display and false on removal; nothing
		// runs at add time, and the clicked flags show which button closed it.
		UiNotifications.addPopupNotification(PopupType.Question, "", "Sure?", "b1", "b2", PopupAction.None, false, null, null,
			p_before => calls.Add(p_before + " " + UiNotifications.ClickedButton1 + " " + UiNotifications.ClickedButton2));
		Assert.Empty(calls);
		Play.Frames(15);
		Assert.Equal(new[] { "True False False" }, calls);
		Play.Tap(UiNotifications.button2);
		Assert.Equal(new[] { "True False False", "False False True" }, calls);
	}

	/// <summary>
	/// Each row gives the type, the button tapped ("1", "2", or anything else for the close button)
	/// and an expected log line or null; only ExitConfirmation's second button quits, and that
	/// popup stays on screen.
	/// </summary>
	[Theory]
	[InlineData(PopupType.Alert, "1", "Sound: SFX_POPUP")]
	[InlineData(PopupType.Alert, "close", null)]
	[InlineData(PopupType.LevelUnlock, "1", "Sound: UI_NEWMISSION_01")]
	[InlineData(PopupType.ExitConfirmation, "1", null)]
	[InlineData(PopupType.ExitConfirmation, "2", "Application.Quit")]
	[InlineData(PopupType.GoogleServicesSignIn, "1", "Google sign-in: signed in")]
	[InlineData(PopupType.Question, "1", null)]
	[InlineData(PopupType.Question, "2", null)]
	[InlineData(PopupType.GreetingImage, "1", "Sound: CAT_FLY01")]
	public void PopupClosesByItsButtons(PopupType p_type, string p_button, string p_log)
	{
		Play.ToMainMenu();
		FEntity[] entities = Main.m_menuScene.m_uiEntityEngine.m_entities;
		int active = entities.Count(e => e.active);
		show(p_type);
		Play.Tap(p_button == "1" ? UiNotifications.button1 : p_button == "2" ? UiNotifications.button2 : UiNotifications.s_closeButton);
		Assert.Equal(p_log == "Application.Quit", UiNotifications.popupOnScreen);
		Play.Frames(15);
		// a closed popup leaves no entity behind in the menu
		Assert.True(UiNotifications.popupOnScreen || p_type == PopupType.LevelUnlock || entities.Count(e => e.active) == active);
		// The close button leaves both clicked flags false.
		Assert.Equal(p_button == "1", UiNotifications.ClickedButton1);
		Assert.Equal(p_button == "2", UiNotifications.ClickedButton2);
		Assert.True(p_log == null || Play.Logged(p_log));
		Assert.Equal(p_log == "Application.Quit", Play.Logged("Application.Quit"));
	}

	/// <summary>
	/// Escape and JoystickButton1 both act as back; GreetingImage and TextWhileActionNotCompleted
	/// have no close button, so they stay.
	/// </summary>
	[Theory]
	[InlineData(PopupType.Alert, KeyCode.Escape, true)]
	[InlineData(PopupType.Alert, KeyCode.JoystickButton1, true)]
	[InlineData(PopupType.LevelUnlock, KeyCode.Escape, true)]
	[InlineData(PopupType.ExitConfirmation, KeyCode.Escape, true)]
	[InlineData(PopupType.GoogleServicesSignIn, KeyCode.JoystickButton1, true)]
	[InlineData(PopupType.Question, KeyCode.Escape, true)]
	[InlineData(PopupType.GreetingImage, KeyCode.Escape, false)]
	[InlineData(PopupType.TextWhileActionNotCompleted, KeyCode.Escape, false)]
	public void BackKeyClosesOnlyPopupsWithACloseButton(PopupType p_type, KeyCode p_key, bool p_closes)
	{
		Play.ToMainMenu();
		show(p_type);
		Play.Key(p_key);
		Play.Frames(15);
		Assert.Equal(!p_closes, UiNotifications.popupOnScreen);
		// Back must close without running a button's action, such as quitting or signing in.
		Assert.False(Play.Logged("Application.Quit") || Play.Logged("Google sign-in"));
	}

	[Fact]
	public void TextUntilActionStaysUntilATouchOrButtonAAndDrawsItsBoxWhenSized()
	{
		Play.ToMainMenu();
		show(PopupType.TextWhileActionNotCompleted);
		Play.Frames(30);
		Assert.True(Shows("Touch"));
		// Host.Tap takes screen coordinates directly, unlike Play.Tap, which offsets an entity
		// position by half the screen.
		Host.Tap(1200, 400);
		Assert.False(UiNotifications.popupOnScreen);

		FSprite[] box = Main.m_menuScene.m_UIBackgroundSpriteEngine.m_sprites;
		int before = box.Count(s => s.active);
		// Given a size (the trailing 300 and 200), the popup draws at least two background
		// sprites, and removing it frees exactly those.
		UiNotifications.AddTextUntilActionCompleted("Boxed", PopupAction.Touch, false, null, null, null, 0, 0, 300, 200);
		Play.Frames(15);
		Assert.True(Shows("Boxed"));
		Assert.True(box.Count(s => s.active) >= before + 2);
		// Return completes the Touch action just as a touch does.
		Play.Key(KeyCode.Return);
		Assert.False(UiNotifications.popupOnScreen);
		Assert.Equal(before, box.Count(s => s.active));

		// a pulsing sprite gets its own size back when the touch removes the popup
		MenuButton play = Play.Field<MenuButton>(Play.MenuState, "m_playButton");
		float scale = play.m_entityEngine.m_entities[play.entityId].scale;
		UiNotifications.AddTextUntilActionCompleted("Pulse", PopupAction.Touch, false, new List<int> { play.entityId }, new List<FEntityEngine> { play.m_entityEngine });
		Play.Frames(20);
		// Twenty frames in, the pulsing has changed the play button's scale; the touch must
		// restore the exact value saved earlier.
		Assert.NotEqual(scale, play.m_entityEngine.m_entities[play.entityId].scale);
		Host.Tap(1200, 400);
		Assert.False(UiNotifications.popupOnScreen);
		Assert.Equal(scale, play.m_entityEngine.m_entities[play.entityId].scale);
	}
}
