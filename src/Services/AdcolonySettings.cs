/*
 * Offers a rewarded video for free coins. When no video is ready, the solar-system screen is told
 * so; otherwise the video plays and the screen is told of any coins added.
 */
using UnityEngine;

// Free coins for watching a rewarded video (AdColony's "V4VC").
public class AdcolonySettings
{
	public static AdcolonySettings main = new AdcolonySettings();

	private const string FREE_COINS_ZONE = "vz_free_coins";

	public void offerV4VC(string p_place)
	{
		SolarSystemsState screen = (SolarSystemsState)Main.m_menuScene.state_solarSystemSelect;
		if (!AdColony.IsV4VCAvailable(FREE_COINS_ZONE))
		{
			screen.noVideoToAvailable();
			return;
		}
		Debug.Log("Free coins video offered in " + p_place);
		// Reassigned on every offer, and coins are added only when the result reports success, by
		// the amount it gives.
		AdColony.OnV4VCResult = (bool p_success, string p_name, int p_amount) =>
		{
			if (p_success)
			{
				Options.coins += p_amount;
				screen.CoinsAdded(p_amount);
			}
		};
		AdColony.ShowV4VC(FREE_COINS_ZONE);
	}
}
