/*
 * Reads and writes the rocket level, bat level and chosen hat in PlayerPrefs, each defaulting to
 * 0. It loads the matching model from Resources by appending the number to a fixed path.
 */
using UnityEngine;

// The rabbid's gear: levels bought in the shop, kept in PlayerPrefs, and the models that show them.
public static class RabbidItems
{
	public const int MAX_LEVEL = 3;

	public static int getRocketItemLevel(bool _equipped) { return PlayerPrefs.GetInt("RocketItemLevel", 0); }
	public static int getBatItemLevel(bool _equipped) { return PlayerPrefs.GetInt("BatItemLevel", 0); }
	public static int getPlayerSelectedHat() { return PlayerPrefs.GetInt("SelectedHat", 0); }
	public static void setRocketItemLevel(int _level) { PlayerPrefs.SetInt("RocketItemLevel", _level); }
	public static void setBatItemLevel(int _level) { PlayerPrefs.SetInt("BatItemLevel", _level); }
	public static void setPlayerSelectedHat(int _hat) { PlayerPrefs.SetInt("SelectedHat", _hat); }

	/// <summary>
	/// The number becomes part of the path: level 2 loads
	/// "InGame/Characters/RocketPack/rocketpack_2".
	/// </summary>
	public static GameObject loadRocketPackPrefab(int _level) { return loadPrefab("InGame/Characters/RocketPack/rocketpack_" + _level); }
	public static GameObject loadBatPrefab(int _level) { return loadPrefab("InGame/Characters/Bat/bat_" + _level); }
	public static GameObject loadHatPrefab(int _hat) { return loadPrefab("InGame/Characters/Hat/hat_" + _hat); }
	public static GameObject loadUpgradeScreenRabbit() { return loadPrefab("InGame/Characters/UpgradeRabbit/rabbid_upgradePrefab"); }

	// A missing model must not stop the menu
	private static GameObject loadPrefab(string _path)
	{
		// Gives null when nothing is found or the asset is not a GameObject, logging a warning
		// first, so callers must handle null.
		GameObject prefab = Resources.Load(_path) as GameObject;
		if (prefab == null)
		{
			Debug.LogWarning("Missing model: " + _path);
		}
		return prefab;
	}
}
