// Stand-in for the Google Play games services plug-in, so the game's code runs without it.
// Signing in works when the device is online; panels and toasts are printed.
using UnityEngine;

public class GoogleServicesPlugin
{
	public static bool playerLoggedIn = false;

	private static GoogleServicesPlugin s_instance = new GoogleServicesPlugin();
	public static GoogleServicesPlugin Instance { get { return s_instance; } }

	public void Login(bool _silent)
	{
		playerLoggedIn = Application.internetReachability != NetworkReachability.NotReachable;
		Debug.Log("Google sign-in: " + (playerLoggedIn ? "signed in" : "no connection"));
	}

	public void makeToast(string _text) { Debug.Log("Toast: " + _text); }
	public void showAchievements() { Debug.Log("Google achievements panel"); }
	public void showLeaderboards() { Debug.Log("Google leaderboards panel"); }
}
