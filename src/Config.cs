using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Static class whose static constructor runs Init, so the first access to any member sets up the
/// SDK and subscribes the sync callback.
/// </summary>
public static class Config
{
	public enum KeyType
	{
		Integer,
		String,
		Boolean,
		Float,
	}
	// Instructions
	// Milestone resend timeout - time before a particular milestone will be allowed to be resent to server
	// Milestone expiry timeout - time after which resent milestones will be discarded rather than resent
	// Milestone num attempts - number of times resending a milestone to server will be attempted before resending

	// Interstitial ad time - Time between two interstitial ads
	// Required FTUE - Minimum FTUE chapter that user must complete to be allowed to view interstitial ads
	// Billboard timeout - Time after which will we allow re-fetching of new billboard contents from the server
	public const string kMilestoneCheckContentCooldown = "milestone_check_content_cooldown";
	public const string kMilestoneResendTimeout = "milestone_resend_timeout";
	public const string kMilestoneExpiryTimeout = "milestone_expiry_timeout";
	public const string kMilestoneMaxResendAttempts = "milestone_max_resend_attempts";

	public const string kInterstitialAdCooldown = "interstitial_ad_cooldown";
	public const string kInterstitialRequiredFTUEChapter = "interstitial_required_ftue_chapter";

	public const string kBillboardTimeout = "billboard_timeout";
	public const string kForceCheckBillboardContent = "force_check_billboard_content";
	public const string kEnableInterstitialDuringEOR = "enable_interstitial_during_eor";

	// IAP currency pack amounts
	public const string kIapCurrencyPack1Coins = "iap.currencypack_1_coins";
	public const string kIapCurrencyPack2Coins = "iap.currencypack_2_coins";
	public const string kIapCurrencyPack3Coins = "iap.currencypack_3_coins";
	public const string kIapCurrencyPack4Coins = "iap.currencypack_4_coins";

	// Character lives
	public const string kNumCharacterLivesCommon = "num_character_lives_common";
	public const string kNumCharacterLivesEpic = "num_character_lives_epic";
	public const string kNumCharacterLivesLegendary = "num_character_lives_legendary";
	// Bean hospital
	public const string kBeanHospitalTimeCommon = "bean_hospital_time_common";
	public const string kBeanHospitalTimeEpic = "bean_hospital_time_epic";
	public const string kBeanHospitalTimeLegendary = "bean_hospital_time_legendary";
	// Score Multipliers
	public const string kAdScoreMultiplier = "ad_score_multiplier";
	public const string kPerkScoreMultiplier = "perk_score_multiplier";
	public const string kPerkTokenScoreMultiplier = "token_score_multiplier";

	// Achievements
	public const string kAchievementCoinsRequiredMultiplier = "achievement_coins_required_multiplier";
	public const string kAchievementScoreRequiredMultiplier = "achievement_score_required_multiplier";
	public const string kAchievementCharacterScoreRequiredMultiplier = "achievement_character_score_required_multiplier";
	public const string kAchievementNumberRequiredMultiplier = "achievement_number_required_multiplier";

	// Buildings & Banking
	public const string kBuildingTimeToRepair = "building_time_to_repair";

	// Chests
	public const string kChestRewardsCSV = "chest_rewards_csv";
	/// <summary>
	/// Holds a {0} placeholder that callers fill with string.Format before lookup, giving one key
	/// per chest.
	/// </summary>
	public const string kChestDuplicateChanceMultiplierCosmetic = "chest_{0}_duplicate_chance_multiplier_cosmetic";
	public const string kChestDuplicateChanceMultiplierCharacter = "chest_{0}_duplicate_chance_multiplier_character";
	public const string kChestNonUnlockedCosmeticMultiplier = "chest_non_unlocked_cosmetic_multiplier";

	private static bool initialised = false;
	private static DebugLogging logger = new DebugLogging(DebugLogging.DebugTypes.None);

	// This is just used to not log on an update from the server that we already have in the managed variables
	private static string lastChestRewardsCSV = null;

	// Static initialiser
	static Config()
	{
		Init();
	}

	public static void Init()
	{
		// Init is reachable both from the static constructor and by direct calls, so this guard
		// keeps the sync callback from being subscribed more than once.
		if (initialised) return;
		initialised = true;

		logger.Log("Initialising Config...");

		UpsightManager.init(); // Iniitalise upsight BEFORE updating from config, else might be accessed too early
		DefaultVariables.UpdateFromConfig();

		// Done after DefaultVariables.UpdateFromConfig, else SDK will be initialised with default value config
		Upsight.setShouldSynchronizeManagedVariables(true);

		// Callback that delegates any config value updates to the appropriate objects
		UpsightManager.managedVariablesDidSynchronizeEvent += (List<string> variables) => {
			logger.Log("Config updated from server");

			// setShouldSynchronizeManagedVariables will be called on init() before AchievementManager.Init() is called and so will have no initialised callback
			// need to check whether acheivementmanager is initialised
			if (AchievementManager.IsInitialised())
			{
				AchievementManager.UpdateAchievementRemoteVariables();
			}

			// Called again after sync so that values fetched from the server replace the ones read
			// at startup.
			DefaultVariables.UpdateFromConfig(); // set config variables, and thereby stuff

			Analytics.LogEvent(Analytics.kEvConfigUpdated);

			string newChestRewardsCSV = GetString(kChestRewardsCSV);
			// lastChestRewardsCSV starts as null, so the first sync that returns a non-null value
			// always logs.
			if (newChestRewardsCSV != lastChestRewardsCSV)
			{
				logger.Log("Updated chest csv through config");
				lastChestRewardsCSV = newChestRewardsCSV;
			}
		};
	}

	/// <summary>
	/// Returns a boxed value, and null only for a KeyType outside the four handled cases.
	/// </summary>
	public static object Get(string key, KeyType type)
	{
		switch (type)
		{
			case KeyType.Boolean:
				return GetBool(key);
			case KeyType.Float:
				return GetFloat(key);
			case KeyType.Integer:
				return GetInt(key);
			case KeyType.String:
				return GetString(key);
		}
		return null;
	}

	/// <summary>
	/// This is a static overload taking two arguments and does not override object.ToString. It
	/// yields an empty string when Get returned null.
	/// </summary>
	public static string ToString(string key, KeyType type)
	{
		var obj = Get(key, type);
		return obj != null ? obj.ToString() : string.Empty;
	}

	public static int GetInt(string key)
	{
		int value = Upsight.getManagedInt(key);
		return value;
	}

	public static string GetString(string key)
	{
		string value = Upsight.getManagedString(key);
		return value;
	}

	public static bool GetBool(string key)
	{
		bool value = Upsight.getManagedBool(key);
		return value;
	}

	public static float GetFloat(string key)
	{
		float value = Upsight.getManagedFloat(key);
		return value;
	}

	public static string Dump()
	{
		return "Dump is not supported here";
	}
}
