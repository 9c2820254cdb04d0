/*
 * Drives whole missions as a player would, from the main menu through the flight to its summary,
 * and checks stars, unlocks, sounds and states. Each test calls Play.ToMainMenu or Play.Launch
 * first and only then sets prefs, star totals or gear, so those values are in place before the
 * mission is entered. The flight advances through Play.Frames, and sounds and state changes are
 * read back from log lines. One theory calls Missions.recordResult directly to check star counting
 * without flying.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

public class GameSceneTests
{
	// As a player: play on the main menu, the system on the star map, then the mission's button
	static GameScene EnterMission(int system, int mission)
	{
		// mission is an index into the system's m_missionButtons array, so EnterMission(11, 14)
		// taps the fifteenth button.
		Play.Tap(Play.Field<SelectMissionButton[]>(Play.ToMissions(system), "m_missionButtons")[mission]);
		// The state is checked right after the tap, with no frames in between.
		Assert.IsType<GameState>(Main.m_gameScene.m_stateMachine.getCurrentState());
		return Main.m_gameScene;
	}

	/// <summary>
	/// Counts visible sprites that pass match and skips null slots in the sprite array; used for
	/// planet icons, popup text and summary stars.
	/// </summary>
	static int Shown(FSpriteEngine engine, Func<FSprite, bool> match)
	{
		return engine.m_sprites.Count(s => s != null && s.visible && match(s));
	}

	[Fact]
	public void AWonMissionUnlocksTheNextSystemWithItsPopupThenTheSummaryLeadsBackToTheMissions()
	{
		Play.ToMainMenu();
		// 4 stars before the flight; the 2 won here make 6, which sets SolarSystemUnlocked1 but
		// not SolarSystemUnlocked2.
		Options.stat_starCount = 4;
		GameScene scene = EnterMission(0, 0);
		Play.Key(KeyCode.Return);
		Assert.True(Play.Logged("Sound: ROCKET_LAUNCH"));
		Play.Frames(100); // level-0 gear: 3 s at 100 = 300, past 240 and 276 but not 312
		Assert.Equal(3.0, scene.GameChrono.m_time, 1);
		Assert.Equal(2, Missions.GetWonStars(0, 0));
		Assert.Equal(6, Options.stat_starCount);
		Assert.True(scene.m_lastMissionSucceeded);
		Assert.Equal(1, PlayerPrefs.GetInt("SolarSystemUnlocked1"));
		Assert.Equal(0, PlayerPrefs.GetInt("SolarSystemUnlocked2"));
		Assert.IsType<SolarSystemUnlockState>(scene.m_stateMachine.getCurrentState());
		Assert.Equal(1, Shown(scene.m_hudPlanetsSpriteEngine, s => s.frame.Equals(FrameData.get(SpriteFrame.HUD_PLANET_1))));
		Assert.Equal(1, Shown(UiNotifications.m_notificationFontEngine.m_spriteEngine, s => s.text == Strings.get(StringID.SYSTEM_1).ToUpper()));
		// No voice plays while the unlock popup is up; VOIX_YAY plays once, only after its button
		// is tapped.
		Assert.False(Play.Logged("Sound: VOIX_"));
		Play.Tap(UiNotifications.button1);
		Play.Frames(40);
		Assert.Equal(1, Play.Count("Sound: VOIX_YAY"));
		Assert.IsType<SummaryState>(scene.m_stateMachine.getCurrentState());
		// The summary shows as many full stars as were won, here 2.
		Assert.Equal(2, Shown(scene.m_uiSpriteEngine, s => s.frame.Equals(FrameData.get(SpriteFrame.STAR_FULL))));
		Host.Tap(640, 360);
		Play.Frames(3);
		Assert.Same(Main.m_menuScene, Main.m_sceneManager.m_currentScene);
		Assert.IsType<MenuMissionsSelectState>(Play.MenuState);
		// Winning mission 0 unlocks the button at index 1 of the same system.
		Assert.False(Play.Field<SelectMissionButton[]>(Play.MenuState, "m_missionButtons")[1].isLocked);
	}

	[Fact]
	public void PauseFreezesTheFlightUnderADarkOverlayAndResetRestartsIt()
	{
		Play.ToMainMenu();
		RabbidItems.setRocketItemLevel(2);
		GameScene scene = EnterMission(0, 0);
		GameState game = (GameState)scene.state_game;
		FSprite overlay = scene.m_uiSpriteEngine.m_sprites[Play.Field<int>(scene, "m_overlayId")];
		Play.Tap(game.m_pauseButton);
		Assert.True(scene.m_paused && overlay.visible);
		// Pausing before the launch does not launch the rabbid.
		Assert.False(scene.m_flyingRabbid.m_hasBeenLaunched);
		Play.Tap(game.m_pauseButton);
		Assert.False(scene.m_paused || overlay.visible);
		// After unpausing, 30 frames of flight, then a pause whose 60 frames must change neither
		// distance nor chrono.
		Host.Tap(640, 200);
		Play.Frames(30);
		Play.Tap(game.m_pauseButton);
		float distance = scene.m_flyingRabbid.distance, time = scene.GameChrono.m_time;
		Play.Frames(60);
		Assert.Equal(distance, scene.m_flyingRabbid.distance);
		Assert.Equal(time, scene.GameChrono.m_time);
		// Reset also clears the pause and stays in GameState, with distance and chrono at 0 and
		// fuel at 5 for this gear.
		Play.Tap(game.m_resetButton);
		Assert.False(scene.m_paused || overlay.visible || scene.m_flyingRabbid.m_hasBeenLaunched);
		Assert.Equal(0f, scene.m_flyingRabbid.distance);
		Assert.Equal(0f, scene.GameChrono.m_time);
		Assert.Equal(5f, scene.m_flyingRabbid.m_fuel);
		Assert.IsType<GameState>(scene.m_stateMachine.getCurrentState());
	}

	[Theory]
	[InlineData(0, -0.01f, 0)]
	[InlineData(0, 0f, 1)]
	[InlineData(1, -0.01f, 1)]
	[InlineData(1, 0f, 2)]
	[InlineData(2, -0.01f, 2)]
	[InlineData(2, 0f, 3)]
	public void StarsCountTheTargetsReachedAndOnlyTheBestIsKept(int target, float offset, int stars)
	{
		Play.Launch();
		float[] targets = Missions.getStarTargets(3, 7);
		// -0.01 falls just under a target and 0 lands on it: target 1 exactly gives 2 stars, 0.01
		// under it gives 1.
		Assert.Equal(stars, Missions.recordResult(3, 7, targets[target] + offset));
		// A worse later result returns 0 stars yet leaves the stored count as it was.
		Assert.Equal(0, Missions.recordResult(3, 7, 0f));
		Assert.Equal(stars, Missions.GetWonStars(3, 7));
		Assert.Equal(stars, Options.stat_starCount);
		// Reaching the third target lifts the total to 3, not stars plus 3: with stars 2 the total
		// grows by 1, so each mission's best counts once.
		Missions.recordResult(3, 7, targets[2]);
		Assert.Equal(3, Options.stat_starCount);
	}

	// Last mission of the last system (1 star from 1027.6): level-0 gear fails, full gear (6 s at 175) wins
	// and its sixth star unlocks system 1, behind the current one: no popup
	[Theory]
	[InlineData(0, 0, "Sound: VOIX_OH_01", typeof(MenuMissionsSelectState))]
	[InlineData(3, 1, "Sound: VOIX_YAY", typeof(InfoState))]
	public void TheLastMissionEndsTheGameOnlyWhenWonAndAFailureGivesNoStarsAndTheOhVoice(int gear, int stars, string voice, Type menu)
	{
		Play.ToMainMenu();
		// System 11 is open and mission 13 has one star, and a total of 5 means one more star is
		// the sixth.
		PlayerPrefs.SetInt("SolarSystemUnlocked11", 1);
		PlayerPrefs.SetInt("Stars_11_13", 1);
		Options.stat_starCount = 5;
		RabbidItems.setRocketItemLevel(gear);
		RabbidItems.setBatItemLevel(gear);
		GameScene scene = EnterMission(11, 14);
		Play.Key(KeyCode.Return);
		Play.Frames(230);
		// Distance is (3 + gear) * (100 + 25 * gear): 300 at gear 0, short of 1027.6, and 6 * 175
		// = 1050 at gear 3, past it.
		Assert.Equal((3 + gear) * (100 + 25 * gear), scene.m_flyingRabbid.distance, 0);
		Assert.Equal(stars, Missions.GetWonStars(11, 14));
		Assert.Equal(5 + stars, Options.stat_starCount);
		// The win sets SolarSystemUnlocked1 to 1; the failure leaves it 0.
		Assert.Equal(stars, PlayerPrefs.GetInt("SolarSystemUnlocked1"));
		Assert.False(Play.Logged("Sound: UI_NEWMISSION"));
		Assert.Equal(stars > 0, scene.m_lastMissionSucceeded);
		Assert.Equal(1, Play.Count("Sound: VOIX_"));
		Assert.True(Play.Logged(voice));
		Assert.IsType<SummaryState>(scene.m_stateMachine.getCurrentState());
		// Back from the summary leads to the mission list after the failure and to InfoState after
		// the win.
		Play.Key(KeyCode.Escape);
		Assert.IsType(menu, Play.MenuState);
	}
}
