/*
 * Checks that a fresh launch logs the menu scene load, goes from the splash to the main menu
 * within 60 frames and starts the menu music.
 */
using UnityEngine;
using Xunit;

public class LaunchTests
{
	[Fact]
	public void LaunchShowsTheSplashThenTheMainMenuWithItsMusic()
	{
		Play.Launch();
		Assert.True(Play.Logged("Menuscene loaded"));
		Play.Frames(60);
		Assert.True(Play.Logged("State: none -> SplashState"));
		Assert.True(Play.Logged("State: SplashState -> MainMenuState"));
		Assert.True(Play.Logged("Music: BIGBANG_MAIN_FULLMIX"));
		Assert.IsType<MainMenuState>(Play.MenuState);
	}
}
