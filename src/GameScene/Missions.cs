using UnityEngine;

// Missions of a solar system: star targets (distances) and the best stars won, kept in PlayerPrefs.
public static class Missions
{
	public static int missionCount = 15;

	// ------------------------------
	public static void load(int system)
	{
		// targets are computed from the mission's rank: nothing to read
	}

	// ------------------------------
	public static int GetWonStars(int system, int mission)
	{
		return PlayerPrefs.GetInt("Stars_" + system + "_" + mission);
	}

	// ------------------------------
	// 1 star from 240 units (mission 0 of system 0; level-0 gear flies 300), +4.4 per mission rank; 2 and 3 stars at +15% and +30%
	public static float[] getStarTargets(int system, int mission)
	{
		float target = 240f + 4.4f * (system * missionCount + mission);
		return new float[] { target, target * 1.15f, target * 1.3f };
	}

	// ------------------------------
	public static int recordResult(int system, int mission, float distance)
	{
		float[] targets = getStarTargets(system, mission);
		int stars = 0;
		while (stars < 3 && distance >= targets[stars])
		{
			stars++;
		}
		int best = GetWonStars(system, mission);
		if (stars > best)
		{
			PlayerPrefs.SetInt("Stars_" + system + "_" + mission, stars);
			Options.stat_starCount += stars - best;
		}
		return stars;
	}
}

// A solar system: stars needed to unlock it.
public class SolarSystem
{
	public int neededStarCount;
}

public static class SolarSystems
{
	public static SolarSystem[] systems = System.Array.ConvertAll(new int[] { 0, 6, 14, 24, 36, 50, 66, 84, 104, 126, 150, 176 }, n => new SolarSystem { neededStarCount = n });
}
