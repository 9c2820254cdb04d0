/*
 * Each property reads or writes PlayerPrefs on every access, so no value is cached; booleans are
 * stored as 1 or 0.
 */
using UnityEngine;

// The player's settings and progress, kept in PlayerPrefs.
public static class Options
{
	public static bool pref_soundsOn { get { return getBool("pref_soundsOn", true); } set { setBool("pref_soundsOn", value); } }
	public static bool pref_musicOn { get { return getBool("pref_musicOn", true); } set { setBool("pref_musicOn", value); } }
	public static bool ParentalLock { get { return getBool("ParentalLock", true); } set { setBool("ParentalLock", value); } }
	/// <summary>
	/// The int setters write without calling PlayerPrefs.Save, unlike setBool.
	/// </summary>
	public static int stat_starCount { get { return PlayerPrefs.GetInt("stat_starCount", 0); } set { PlayerPrefs.SetInt("stat_starCount", value); } }
	public static int stat_powerLevel { get { return PlayerPrefs.GetInt("stat_powerLevel", 1); } set { PlayerPrefs.SetInt("stat_powerLevel", value); } }
	public static int tracking_shop_boughtBoostCount { get { return PlayerPrefs.GetInt("tracking_shop_boughtBoostCount", 0); } set { PlayerPrefs.SetInt("tracking_shop_boughtBoostCount", value); } }
	public static int coins { get { return PlayerPrefs.GetInt("coins", 0); } set { PlayerPrefs.SetInt("coins", value); } }

	private static bool getBool(string _key, bool _default)
	{
		// Only a stored 1 reads as true, so a stored 2 reads as false; an absent key gives the
		// default.
		return PlayerPrefs.GetInt(_key, _default ? 1 : 0) == 1;
	}

	private static void setBool(string _key, bool _value)
	{
		PlayerPrefs.SetInt(_key, _value ? 1 : 0);
		// Saves at once, so a toggled setting is written even if the app stops before another
		// save.
		PlayerPrefs.Save();
	}
}
