/*
 * Sends user attributes to the analytics service through typed setters. The constants name the
 * attribute keys that callers can pass.
 */
using UnityEngine;

public class UserAttributes
{
	public const string kLanguage = "language";
	public const string kPushEnabled = "push_enabled_status";

	public const string kPyramidRunHighscore = "highscore_pyramid_run";
	public const string kSpaceDriftHighscore = "highscore_space_drift";
	public const string kAeroplaneCruiseHighscore = "highscore_aeroplane_cruise";
	public const string kSkiAdventureHighscore = "highscore_ski_adventure";
	public const string kAllMinigamesHighscore = "highscore_all_minigames";

	public const string kNumBuildingsUnlocked = "num_buildings_unlocked";
	public const string kNumCollectedCharcters = "num_collected_characters";
	public const string kNumGamesPlayed = "num_games_played";
	public const string kNumChestsOpened = "num_chests_opened";

	public const string kIapNoAds = "iap_no_ads";
	public const string kIapFPP = "iap_fpp";
	public const string kIapHasCoinDoubler = "iap_coin_doubler";

	/// <summary>
	/// These two values are the same strings as IAPManager's kPrefsHasPurchased and
	/// kPrefsStoreAccessed.
	/// </summary>
	public const string kHasPurchased = "has_purchased";
	public const string kStoreAccessed = "store_accessed"; // tracks if store tab has been opened before

	public const string kUnlockedEgypt = "unlocked_egypt";
	public const string kUnlockedSnow = "unlocked_snow";
	public const string kUnlockedSpace = "unlocked_space";

	public const string kNumRewardedAdsWatched = "num_rewarded_ads_watched";
	public const string kNumInterstitialAdsWatched = "num_interstitial_ads_watched";

	DebugLogging logger = new DebugLogging(DebugLogging.DebugTypes.None);

	private void MissingKeyWarning(string key)
	{
	}

	/// <summary>
	/// Each setter passes the key and value straight to the service without checking that the key
	/// is one of the constants above.
	/// </summary>
	public void SetString(string key, string value)
	{
		Upsight.setUserAttributeString(key, value);
	}

	public void SetInt(string key, int value)
	{
		Upsight.setUserAttributeInt(key, value);
	}

	public void SetBool(string key, bool value)
	{
		Upsight.setUserAttributeBool(key, value);
	}

	public void SetFloat(string key, float value)
	{
		Upsight.setUserAttributeFloat(key, value);
	}

	/// <summary>
	/// Declared without override, so this method hides object.ToString. It runs only through a
	/// UserAttributes-typed reference; a call through an object reference gets the default
	/// ToString.
	/// </summary>
	public string ToString()
	{
		return "No attributes found";
	}
}
