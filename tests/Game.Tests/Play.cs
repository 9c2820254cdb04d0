using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Drives the game as the example does: launch with options, frames, taps and keys; reads the log.
public static class Play
{
	public static Main Launch(params string[] args)
	{
		// These statics survive between tests in the one process, so each launch clears the popup
		// queue and buttons first.
		UiNotifications.popupQueueItems = 0;
		UiNotifications.nextPopupTimer = 0;
		UiNotifications.button1 = null;
		UiNotifications.button2 = null;
		UiNotifications.s_closeButton = null;
		UiNotifications.isOkPRessed = UiNotifications.isCancelPRessed = false;
		Main main = Player.Launch(args);
		// One step so the menu scene loads before the caller looks at it.
		Host.Step(1);
		return main;
	}

	public static Main ToMainMenu(params string[] args)
	{
		Main main = Launch(args);
		// Sixty steps carry the splash on to the main menu.
		Host.Step(60);
		Assert.IsType<MainMenuState>(Main.m_menuScene.m_stateMachine.getCurrentState());
		return main;
	}

	// As a player: play on the main menu, then the system on the star map
	public static SolarSystemsState ToSystems()
	{
		Tap(Field<MenuButton>(MenuState, "m_playButton"));
		Frames(10);
		return Assert.IsType<SolarSystemsState>(MenuState);
	}

	public static MenuMissionsSelectState ToMissions(int system)
	{
		Tap(Field<StarMap>(ToSystems(), "m_starMap").systems[system]);
		return Assert.IsType<MenuMissionsSelectState>(MenuState);
	}

	public static void Frames(int n) { Host.Step(n); }

	// Taps the button's centre, then lets the frame that reads it run
	public static void Tap(MenuButton button)
	{
		Vector3 pos = button.m_entityEngine.m_entities[button.entityId].position;
		// Entity positions are relative to the screen centre, taps to the corner, hence the
		// half-screen offset.
		Host.Tap(pos.x + Screen.width / 2f, pos.y + Screen.height / 2f);
		Host.Step(3);
	}

	public static void Key(KeyCode key)
	{
		Host.Key(key);
		// Three steps so the frame that reads the key runs.
		Host.Step(3);
	}

	public static IState MenuState { get { return Main.m_menuScene.m_stateMachine.getCurrentState(); } }

	/// <summary>
	/// Matches substrings, so "Sound: VOIX_" finds any voice.
	/// </summary>
	public static bool Logged(string text) { return Host.Log.Any(l => l.Contains(text)); }

	public static int Count(string text) { return Host.Log.Count(l => l.Contains(text)); }

	public static void ClearLog() { Host.Log.Clear(); }

	public static T Field<T>(object owner, string name)
	{
		// Reads public or private instance fields. An unknown name makes GetField return null, so
		// GetValue throws a NullReferenceException.
		return (T)owner.GetType().GetField(name, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance).GetValue(owner);
	}
}
