// Stand-in for the AdColony video ads SDK, so the game's code runs without it.
// Whether a rewarded video can be had is a device setting; a shown video is watched to the end.
using UnityEngine;

public static class AdColony
{
	public delegate void V4VCResultDelegate(bool p_success, string p_name, int p_amount);

	public static bool videoAvailable = true;
	public static int videoReward = 50;
	public static V4VCResultDelegate OnV4VCResult;

	public static bool IsV4VCAvailable(string _zoneId)
	{
		return videoAvailable && Application.internetReachability != NetworkReachability.NotReachable;
	}

	public static void ShowV4VC(string _zoneId)
	{
		Debug.Log("AdColony video shown in zone " + _zoneId);
		if (OnV4VCResult != null)
		{
			// This reports success with the fixed reward at once; the real SDK reports after the
			// video ends.
			OnV4VCResult(true, "coins", videoReward);
		}
	}
}
