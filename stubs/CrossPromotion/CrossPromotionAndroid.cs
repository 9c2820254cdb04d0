// Stand-in for the publisher's cross-promotion plug-in, so the game's code runs without it.
using UnityEngine;

public static class CrossPromotionAndroid
{
	public static void showWebNews() { Debug.Log("Cross promotion: web news"); }
}
