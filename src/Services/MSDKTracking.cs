/*
 * Holds visit counters and timestamps as static fields that menu and shop code update, and sends
 * them as tracking events through MSDK. The calculate methods measure seconds from the stored
 * entry times. The log methods send the stored fields as they stand, so a time appears in an event
 * only once it has been copied into its field.
 */
using System;
using UnityEngine;

// Counters and times of the player's visit, sent as tracking events through the publisher's SDK.
public static class MSDKTracking
{
	public static string Country = "US";
	public static int numStoreVisit = 0;
	public static int totalCoinsSpentInShop = 0;
	public static DateTime enteredTimeInShop = DateTime.Now;
	public static DateTime enteredInMenuTime = DateTime.Now;
	public static float menuTime = 0f;
	public static float totalMenuTime = 0f;
	public static float timeSpentInShop = 0f;
	public static float shopTime = 0f;
	public static float totalShopTime = 0f;
	public static string nextPage = string.Empty;
	public static string sharingMedia = string.Empty;
	public static string sharingAction = string.Empty;

	public static bool hasInternet()
	{
		// Only NotReachable counts as offline; any other reachability counts as online.
		return Application.internetReachability != NetworkReachability.NotReachable;
	}

	// Seconds since the player came back to the menu
	public static float calculateTotalMenuTime()
	{
		// enteredInMenuTime is first set by Main.Start; 90 seconds after it, this returns 90.0.
		return (float)(DateTime.Now - enteredInMenuTime).TotalSeconds;
	}

	// Seconds since the player entered the shop
	public static float calculateTimespentinShop()
	{
		return (float)(DateTime.Now - enteredTimeInShop).TotalSeconds;
	}

	public static void logEvent_SHOP_EXIT()
	{
		// Times are sent with one decimal, so 12.34 seconds becomes "12.3".
		MSDK.Tracking_SendEvent("SHOP_EXIT", "timeSpentInShop", timeSpentInShop.ToString("0.0"), "totalShopTime", totalShopTime.ToString("0.0"),
			"numStoreVisit", numStoreVisit.ToString(), "coinsSpent", totalCoinsSpentInShop.ToString(), "nextPage", nextPage);
	}

	public static void logEvent_RABBIT_MGMT()
	{
		MSDK.Tracking_SendEvent("RABBIT_MGMT", "rocketLevel", RabbidItems.getRocketItemLevel(true).ToString(), "batLevel", RabbidItems.getBatItemLevel(true).ToString(),
			"hat", RabbidItems.getPlayerSelectedHat().ToString(), "menuTime", menuTime.ToString("0.0"), "nextPage", nextPage);
	}

	public static void logEvent_VIRALITY()
	{
		MSDK.Tracking_SendEvent("VIRALITY", "media", sharingMedia, "action", sharingAction);
	}
}
