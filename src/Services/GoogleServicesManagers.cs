// Google Play games panels: shown when signed in, else Google is asked to sign the player in.
public class AchievementManager
{
	public static readonly AchievementManager Instance = new AchievementManager();

	public void OpenAchievementsPanel()
	{
		if (GoogleServicesPlugin.playerLoggedIn)
		{
			GoogleServicesPlugin.Instance.showAchievements();
		}
		else
		{
			GoogleServicesPlugin.Instance.Login(false);
		}
	}
}

public class LeaderBoardManager
{
	public static readonly LeaderBoardManager Instance = new LeaderBoardManager();

	public void OpenLeaderBoardsPanel()
	{
		if (GoogleServicesPlugin.playerLoggedIn)
		{
			GoogleServicesPlugin.Instance.showLeaderboards();
		}
		else
		{
			GoogleServicesPlugin.Instance.Login(false);
		}
	}
}
