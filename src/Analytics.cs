/*
 * Wraps the Upsight SDK as a static facade for custom, milestone and purchase events, and for
 * showing billboard ads that may grant rewards. Initialisation runs once from the static
 * constructor, and custom and milestone event calls first refresh the stored user attributes from
 * save data and managers. Each billboard scope gets a MilestoneEvent that records the milestone,
 * polls for content and re-sends it on timers. Update must be called each frame so those timers,
 * the billboard timeout and the hide buttons advance. Showing an ad installs one-shot handlers on
 * UpsightManager's static events, so a later ShowBillboard replaces the handlers of an earlier
 * one, and dismissal resets that scope's milestone.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Purchasing;

public static class Analytics {
    /// <summary>
    /// Ad kinds that GetScopeFromAdType maps to placement scopes.
    /// </summary>
    public enum AdType {
        DefaultVideo = 0,
        DefaultInterstitial,
    }

    /// <summary>
    /// Callback signatures handed to the Show methods; the string is the billboard scope and the
    /// bool reports the timeout or forced-close path described in ShowBillboard.
    /// </summary>
    public delegate void OnBillboardDismissed(string scope, bool timedOut);

    public delegate void OnBillboardShown(string scope, UpsightContentAttributes attribs);

    /// <summary>
    /// Rewarded dismissals also carry the reward, which ShowRewardedAd receives from the SDK and
    /// ShowOfflineRewardedAd builds locally.
    /// </summary>
    public delegate void OnRewardedAdDismissed(string scope, UpsightReward reward, bool timeOut);

    public delegate void OnRewardedAdShown(string scope, UpsightContentAttributes attribs);

    #region Logging
    /// <summary>
    /// Event scope names used with LogEvent; names containing {0} or {1} are format templates that
    /// need their placeholders filled before logging.
    /// </summary>
    public static string kEvDismissBillboard = "billboard.complete";
    public static string kEvDismissInterstitial = "interstitial_ad.complete";
    public static string kEvDismissRewardedAd = "rewarded_ads.complete";
    public static string kEvApplyReward = "apply_reward";
    public static string kEvConfigUpdated = "config_updated";
    public static string kEvIAPPurchase = "iap.purchase";
    public static string kEvIAPPurchaseFailed = "iap.purchase_failed";
    public static string kEvMinigameComplete = "minigame.{0}.complete.{1}";
    public static string kEvSafetyPledge = "safety_pledged";
    public static string kEvOpenLootbox = "open_lootbox";
    public static string kEvBuildingRepaired = "building_unlocked.{0}";
    public static string kEvClaimedBuildingCharacter = "claimed_building_character.{0}";
    public static string kEvWorldUnlocked = "world_unlocked.{0}";
    public static string kEvEnterGeneric = "{0}.enter";
    public static string kEvFTUEChapterBegin = "ftue.{0}.begin";
    public static string kEvFTUEChapterComplete = "ftue.{0}.complete";

    /// <summary>
    /// Set before any setup runs, so repeated or re-entrant Init calls return immediately.
    /// </summary>
    public static bool initialised = false;
    static DebugLogging logger;
    #endregion

    #region Preferences
    /// <summary>
    /// SaveHandler keys for ad counters, incremented when ads are dismissed; only the rewarded and
    /// interstitial counts are copied into user attributes.
    /// </summary>
    public static string kPrefsNumRewardedAdsWatched = "num_rewarded_ads_watched";
    public static string kPrefsNumInterstitialAdsWatched = "num_interstitial_ads_watched";
    public static string kPrefsNumAdsWatched = "num_ads_watched";
    #endregion

    #region Placements and Rewards
    /// <summary>
    /// Placement scopes returned by GetScopeFromAdType; kAdInterstitial is also the scope
    /// CanWatchInterstitial checks.
    /// </summary>
    public static string kAdInterstitial = "ad_interstitial";
    public static string kAdVideo = "ad_video";

    /// <summary>
    /// Reward product identifiers; this class reads none of them and forwards rewards to
    /// rewardsListener unchanged.
    /// </summary>
    public static string kRewardScoreMultiplier = "score_multiplier";
    public static string kRewardSpeedUpRecover = "speed_up_recover";
    public static string kRewardSpeedUpRepair = "speed_up_repair";
    public static string kRewardLifePerk = "perk.add_life";
    public static string kRewardTokensPerk = "perk.increase_tokens";
    public static string kRewardLootChancePerk = "perk.increase_loot_chance";
    public static string kRewardScorePerk = "perk.score_increase";
    public static string kRewardFreeChest = "free_chest";
    public static string kRewardFreeCharacter = "free_character";
    #endregion

    /// <summary>
    /// Created in Init before the first UpdateUserAttributes call, which fills it.
    /// </summary>
    static UserAttributes userAttribs;

    /// <summary>
    /// Created by InitBillboard; ApplyReward hands every non-null reward to it after logging.
    /// </summary>
    public static RewardsListener rewardsListener;

    /// <summary>
    /// Runs Init the first time any static member is touched, so callers need not call Init
    /// themselves.
    /// </summary>
    static Analytics() {
        Init();
    }

    #region Init
    /// <summary>
    /// Order matters: logger and userAttribs are created before anything that logs or sets
    /// attributes, and InitBillboard creates the milestone dictionary and timeout timer that
    /// ShowBillboard and Update rely on.
    /// </summary>
    public static void Init() {
        if (initialised) {
            return;
        }

        initialised = true;

        logger = new DebugLogging(DebugLogging.DebugTypes.None);
        logger.Log("Initialising Analytics...");

        userAttribs = new UserAttributes();

        UpsightManager.init();
        // InitBillboard replaces activeMilestones with a fresh dictionary, so any tracker created
        // before it runs would be dropped.
        InitBillboard();
        InitMilestones();

        UpdateUserAttributes();
    }

    /// <summary>
    /// Rewrites the attributes from current save data and manager state on each call, so recorded
    /// events see current values; the character, purchase and map groups are skipped while their
    /// manager is null.
    /// </summary>
    static void UpdateUserAttributes() {
        userAttribs.SetString("language", Application.systemLanguage.ToString());

        userAttribs.SetInt("highscore_pyramid_run", Inventory.Currencies.Get(Inventory.CurrencyTypes.PyramidRun_HighScore));
        userAttribs.SetInt("highscore_space_drift", Inventory.Currencies.Get(Inventory.CurrencyTypes.SpaceDrift_HighScore));
        userAttribs.SetInt("highscore_aeroplane_cruise", Inventory.Currencies.Get(Inventory.CurrencyTypes.AeroplaneCruise_HighScore));
        userAttribs.SetInt("highscore_ski_adventure", Inventory.Currencies.Get(Inventory.CurrencyTypes.SkiAdventure_Highscore));
        userAttribs.SetInt("highscore_all_minigames", Inventory.Currencies.Get(Inventory.CurrencyTypes.AllMinigamesHighscore));

        userAttribs.SetInt("num_buildings_unlocked", SaveHandler.GetInt("num_buildings_repaired", 0));
        userAttribs.SetInt("num_games_played", SaveHandler.GetInt("num_games_played", 0));

        userAttribs.SetInt("num_chests_opened", SaveHandler.GetInt(ChestSystem.Reward.kPrefsNumChestsOpened, 0));

        if (CharacterManager.CharacterDataBaseIterator != null) {
            userAttribs.SetInt("num_collected_characters", CharacterManager.CollectedCharactersIterator.Count);
        }

        if (IAPManager.Instance != null) {
            userAttribs.SetBool("iap_no_ads", IAPManager.Instance.HasPurchasedNoAds());
            userAttribs.SetBool("iap_fpp", IAPManager.Instance.HasPurchasedFPP());
            userAttribs.SetBool("iap_coin_doubler", IAPManager.Instance.HasPurchasedCoinDoubler());

            userAttribs.SetBool("store_accessed", SaveHandler.GetBool("store_accessed", false));
            userAttribs.SetBool("has_purchased", SaveHandler.GetBool("has_purchased", false));
        }

        if (ManagersMaster.WorldSpaceMaster != null && ManagersMaster.WorldSpaceMaster.MapManager != null) {
            userAttribs.SetBool("unlocked_egypt", ManagersMaster.WorldSpaceMaster.MapManager.IsMapUnlocked(MapType.Egypt));
            userAttribs.SetBool("unlocked_space", ManagersMaster.WorldSpaceMaster.MapManager.IsMapUnlocked(MapType.Space));
            userAttribs.SetBool("unlocked_snow", ManagersMaster.WorldSpaceMaster.MapManager.IsMapUnlocked(MapType.Snow));
        }

        // Always reported as unknown; nothing here reads a push status.
        userAttribs.SetString("push_enabled_status", "unknown");

        userAttribs.SetInt("num_rewarded_ads_watched", SaveHandler.GetInt(kPrefsNumRewardedAdsWatched, 0));
        userAttribs.SetInt("num_interstitial_ads_watched", SaveHandler.GetInt(kPrefsNumInterstitialAdsWatched, 0));
    }
    #endregion

    #region Ads
    /// <summary>
    /// An AdType value outside the two cases, such as one cast from an integer, logs a warning and
    /// yields an empty scope.
    /// </summary>
    public static string GetScopeFromAdType(AdType type) {
        switch (type) {
            case AdType.DefaultVideo:
                return kAdVideo;
            case AdType.DefaultInterstitial:
                return kAdInterstitial;
        }

        logger.LogWarning("Unhandled scope found for ad type " + type);
        return string.Empty;
    }
    #endregion

    #region Updates
    /// <summary>
    /// Drive this each frame with the elapsed time; it steps the milestone timers, ticks the hide
    /// buttons and advances the billboard timeout.
    /// </summary>
    public static void Update(float dt) {
        UpdateMilestone(dt);
        UpdateBillboard(dt);
    }

    #endregion

    #region Custom Events
    /// <summary>
    /// Refreshes user attributes first so they are current when the event is recorded; props may be
    /// null.
    /// </summary>
    public static void LogEvent(string scope, Dictionary<string, object> props = null) {
        UpdateUserAttributes();
        Upsight.recordCustomEvent(scope, props);
        DebugLogEvent("CustomEvent", scope, props);
    }

    /// <summary>
    /// Same as LogEvent but recorded through the SDK's sessionless call.
    /// </summary>
    public static void LogSessionlessEvent(string scope, Dictionary<string, object> props = null) {
        UpdateUserAttributes();
        Upsight.recordSessionlessCustomEvent(scope, props);
        DebugLogEvent("SessionlessCustomEvent", scope, props);
    }
    #endregion

    #region Purchases
    /// <summary>
    /// amount is unit price times quantity, e.g. 0.99 × 3 gives about 2.97, recorded as a Buy along
    /// with the unit price and product id; user attributes are not refreshed here.
    /// </summary>
    public static void LogGenericPurchase(Product product, int quantity, Dictionary<string, object> props = null) {
        double localizedPrice = (double)product.metadata.localizedPrice;
        double amount = localizedPrice * (double)quantity;

        string isoCurrencyCode = product.metadata.isoCurrencyCode;
        Upsight.recordMonetizationEvent(amount, isoCurrencyCode, UpsightPurchaseResolution.Buy, product.definition.id, localizedPrice, quantity, props);
    }

    /// <summary>
    /// Same amount calculation, passed together with the store's purchase data and signature to the
    /// Google Play record.
    /// </summary>
    public static void LogGooglePlayPurchase(Product product, int quantity, string inAppPurchaseData, string inAppDataSignature, Dictionary<string, object> props = null) {
        double localizedPrice = (double)product.metadata.localizedPrice;
        double amount = localizedPrice * (double)quantity;

        string isoCurrencyCode = product.metadata.isoCurrencyCode;
        Upsight.recordGooglePlayPurchase(quantity, isoCurrencyCode, localizedPrice, amount, product.definition.id, 0, inAppPurchaseData, inAppDataSignature, props);
    }

    /// <summary>
    /// Only the unit price and quantity are passed here; no total is computed.
    /// </summary>
    public static void LogAppleStorePurchase(Product product, int quantity, string transactionId, Dictionary<string, object> props = null) {
        double localizedPrice = (double)product.metadata.localizedPrice;
        string isoCurrencyCode = product.metadata.isoCurrencyCode;

        Upsight.recordAppleStorePurchase(quantity, isoCurrencyCode, localizedPrice, transactionId,
            product.definition.id, UpsightPurchaseResolution.Buy, props);
    }
    #endregion

    static void DebugLogEvent(string name, string scope, Dictionary<string, object> props = null) {
    }

    #region Milestones
    /// <summary>
    /// Tracks one billboard scope: it records the milestone, polls until content is ready,
    /// re-records on a jittered timer while it is not, and re-records again after content has been
    /// ready for the expiry period. All three timers live in one group stepped by Update.
    /// </summary>
    public class MilestoneEvent {
        readonly string scope;

        UTimer checkContentCooldown;
        UTimerAlwaysActive resendTimer;
        UTimerAlwaysActive expiryTimer;

        bool contentReady;
        int numResendAttempts;

        UTimerGroup timerGroup;

        public MilestoneEvent(string scope) {
            this.scope = scope;

            timerGroup = new UTimerGroup();

            // Cooldown between content queries; it does not loop, so it runs only after
            // CheckContentReady restarts it.
            checkContentCooldown = timerGroup.Add<UTimer>(new UTimer(Config.GetFloat("milestone_check_content_cooldown")));
            checkContentCooldown.autoLoop = false;

            // Looping timer that re-records the milestone while content is missing;
            // OnResendTimeout adjusts its duration after each send.
            resendTimer = timerGroup.Add<UTimerAlwaysActive>(new UTimerAlwaysActive(Config.GetFloat("milestone_resend_timeout")));
            resendTimer.onComplete = new UTimerAlwaysActive.OnComplete(OnResendTimeout);
            resendTimer.autoLoop = true;

            // Started only when content becomes ready; when it fires, the tracker resets and
            // requests content again.
            expiryTimer = timerGroup.Add<UTimerAlwaysActive>(new UTimerAlwaysActive(Config.GetFloat("milestone_expiry_timeout")));
            expiryTimer.onComplete = new UTimerAlwaysActive.OnComplete(OnMilestoneExpired);
            expiryTimer.autoLoop = true;

            // Reset also records the milestone, so constructing a tracker immediately requests
            // content.
            Reset();
        }

        /// <summary>
        /// Returns to the waiting state: clears the attempt count and ready flag, stops the
        /// cooldown so the next check queries at once, restarts the resend timer from zero, stops
        /// expiry, and records the milestone again.
        /// </summary>
        public void Reset() {
            numResendAttempts = 0;
            contentReady = false;

            checkContentCooldown.Stop();

            resendTimer.Stop();
            resendTimer.Start();

            expiryTimer.Stop();

            LogMilestone(scope);
        }

        public void Update(float dt) {
            timerGroup.Step(dt);
        }

        /// <summary>
        /// Non-forced calls return the cached true once content is ready and the cached false while
        /// the cooldown runs; forceCheck always queries the SDK.
        /// </summary>
        public bool IsContentReady(bool forceCheck = false) {
            CheckContentReady(forceCheck);
            return contentReady;
        }

        void CheckContentReady(bool forceCheck = false) {
            if (!forceCheck) {
                if (contentReady) {
                    return;
                }

                if (checkContentCooldown.isRunning()) {
                    return;
                }
            }

            bool result = Upsight.isContentReadyForBillboardWithScope(scope);

            // Timers change only on a transition: becoming ready stops resending and starts the
            // expiry countdown, while a forced check that turns ready back to not ready only
            // clears the flag and leaves expiry running.
            if (result != contentReady) {
                this.contentReady = result;

                if (contentReady) {
                    logger.Log(string.Format("Milestone {0} content is ready", scope));

                    resendTimer.Stop();
                    expiryTimer.Start();
                }
            }

            // Each unsuccessful check restarts the cooldown, so non-forced polling reaches the SDK
            // at most once per milestone_check_content_cooldown seconds.
            if (!contentReady) {
                checkContentCooldown.Restart();
            }
        }

        /// <summary>
        /// Called when a scope is prepared again; re-records only while content is not ready and
        /// leaves the timers and attempt count untouched.
        /// </summary>
        public void TryResend() {
            if (!contentReady) {
                LogMilestone(scope);
            } else {
                logger.Log(string.Format("No need to resend milestone {0}, content already ready", scope));
            }
        }

        /// <summary>
        /// Returns early if content is now ready, since the check has already stopped this timer.
        /// Otherwise, with milestone_max_resend_attempts at 3, it re-records at attempt counts 0, 1
        /// and 2 and stops the timer at 3; a limit of 0 or less never stops it.
        /// </summary>
        void OnResendTimeout() {
            bool ready = IsContentReady(false);

            if (ready) {
                return;
            }

            int maxAttempts = Config.GetInt("milestone_max_resend_attempts");

            if (maxAttempts > 0 && numResendAttempts >= maxAttempts) {
                resendTimer.Stop();
            } else {
                LogMilestone(scope);

                // Adds up to one second of jitter either way, e.g. a 5 s timeout becomes 4 to 6 s,
                // clamped so it is never negative.
                resendTimer.duration = Config.GetFloat("milestone_resend_timeout") + UnityEngine.Random.Range(-1f, 1f);
                resendTimer.duration = Mathf.Max(resendTimer.duration, 0f);
            }

            numResendAttempts++;
        }

        void OnMilestoneExpired() {
            // Expiry counts as disabled when its duration is zero or less.
            if (expiryTimer.duration <= 0f) {
                return;
            }

            logger.Log(string.Format("Milestone {0} expired, resending...", scope));
            Reset();
        }
    }

    /// <summary>
    /// Billboard scope to tracker; InitBillboard replaces this instance during Init.
    /// </summary>
    static Dictionary<string, MilestoneEvent> activeMilestones = new Dictionary<string, MilestoneEvent>();

    public static void InitMilestones() {
    }

    /// <summary>
    /// Refreshes user attributes, then records a milestone for the scope with no properties.
    /// </summary>
    static void LogMilestone(string scope) {
        UpdateUserAttributes();
        Upsight.recordMilestoneEvent(scope, null);
        DebugLogEvent("Milestone", scope, null);
    }

    /// <summary>
    /// The first call for a scope creates its tracker, whose constructor records the milestone;
    /// later calls only resend, and only while content is not yet ready.
    /// </summary>
    public static void PrepareBillboardContent(string scope) {
        MilestoneEvent milestoneEvent;

        if (activeMilestones.TryGetValue(scope, out milestoneEvent)) {
            milestoneEvent.TryResend();
        } else {
            milestoneEvent = new MilestoneEvent(scope);

            activeMilestones[scope] = milestoneEvent;
        }
    }

    /// <summary>
    /// Scopes never passed to PrepareBillboardContent report false.
    /// </summary>
    public static bool IsBillboardReady(string scope, bool forceCheck = false) {
        MilestoneEvent milestoneEvent;

        if (activeMilestones.TryGetValue(scope, out milestoneEvent)) {
            return milestoneEvent.IsContentReady(forceCheck);
        }

        return false;
    }

    public static void UpdateMilestone(float dt) {
        foreach (MilestoneEvent milestoneEvent in activeMilestones.Values) {
            milestoneEvent.Update(dt);
        }

        // Buttons whose parent object is inactive in the hierarchy are not ticked; each button
        // needs a parent transform because that parent is read here.
        for (int i = 0; i < hideButtons.Count; i++) {
            if (!hideButtons[i].transform.parent.gameObject.activeInHierarchy) {
                continue;
            }

            hideButtons[i].Tick(dt);
        }
    }

    /// <summary>
    /// Unknown scopes are ignored; for a tracked scope this re-records the milestone and restarts
    /// resending.
    /// </summary>
    static void ResetMilestone(string scope) {
        MilestoneEvent milestoneEvent;

        if (activeMilestones.TryGetValue(scope, out milestoneEvent)) {
            milestoneEvent.Reset();
        }
    }
    #endregion

    #region Billboards
    /// <summary>
    /// Registered through AddHideOnNoAdContentButton and ticked from UpdateMilestone.
    /// </summary>
    static List<HideOnNoAdContent> hideButtons = new List<HideOnNoAdContent>();
    /// <summary>
    /// Unix seconds of the last interstitial or offline rewarded ad dismissal; 0 means none yet, so
    /// the first cooldown check passes.
    /// </summary>
    public static long lastInterstitialAdTime = 0;

    /// <summary>
    /// Shared by all ShowBillboard calls; each call stops it and installs its own completion
    /// handler.
    /// </summary>
    static UTimer billboardTimeoutTimer;

    /// <summary>
    /// Runs during Init; billboard_timeout is read only here, so the timer keeps this duration for
    /// the rest of the run.
    /// </summary>
    public static void InitBillboard() {
        rewardsListener = new RewardsListener();

        activeMilestones = new Dictionary<string, MilestoneEvent>();

        billboardTimeoutTimer = new UTimer(Config.GetFloat("billboard_timeout"));
    }

    /// <summary>
    /// Same as IsBillboardReady; the ad placement scope is the billboard scope.
    /// </summary>
    public static bool IsAdReady(string scope, bool forceCheck = false) {
        return IsBillboardReady(scope, forceCheck);
    }

    /// <summary>
    /// Checks run in order: FTUE gate, content ready, no-ads purchase, cooldown. The FTUE gate
    /// blocks only when a chapter is configured and neither that chapter nor the whole FTUE is
    /// complete. Cooldown example: interval 120, last shown at 1000, now 1100 gives 100 &lt; 120,
    /// so false.
    /// </summary>
    public static bool CanWatchInterstitial() {
        if (ManagersMaster.FTUEManager != null) {
            string chapter = Config.GetString("interstitial_required_ftue_chapter");

            bool chapterComplete = ManagersMaster.FTUEManager.IsChapterComplete(chapter);
            bool ftueComplete = ManagersMaster.FTUEManager.IsFTUECompleted;

            if (!string.IsNullOrEmpty(chapter) && !chapterComplete && !ftueComplete) {
                return false;
            }
        }

        if (!IsAdReady(kAdInterstitial)) {
            return false;
        }

        if (IAPManager.Instance.HasPurchasedNoAds()) {
            return false;
        }

        long currTime = TimerUtils.UnixSecondsNow();
        float interval = Config.GetFloat("interstitial_ad_cooldown");

        if (currTime - lastInterstitialAdTime < interval) {
            return false;
        }

        return true;
    }

    public static bool CanWatchRewardedAd() {
        return true;
    }

    /// <summary>
    /// Null rewards are ignored; otherwise apply_reward is logged with id, scope and quantity
    /// before the listener receives the reward.
    /// </summary>
    public static void ApplyReward(UpsightReward reward) {
        if (reward == null) {
            return;
        }

        Dictionary<string, object> props = new Dictionary<string, object>();
        props.Add("id", reward.productIdentifier);
        props.Add("scope", reward.billboardScope);
        props.Add("quantity", reward.quantity);

        LogEvent(kEvApplyReward, props);

        rewardsListener.OnReceive(reward);
    }

    /// <summary>
    /// Advances the shared billboard timeout, whose completion forces the show and dismiss paths.
    /// </summary>
    static void UpdateBillboard(float dt) {
        billboardTimeoutTimer.Step(dt);
    }

    /// <summary>
    /// The dismissal work runs only after both the billboard has been dismissed and the SDK's
    /// reward event has delivered a reward, in either order. Pause and the syncing screen are
    /// handled here, so ShowBillboard is called with both turned off.
    /// </summary>
    public static void ShowRewardedAd(string scope, bool autoApplyReward, OnRewardedAdShown onShow = null, OnRewardedAdDismissed onDismissed = null, bool showSyncing = true, bool pauseDuring = true) {
        if (showSyncing) {
            PanelManager.Instance.EnableScreen(PanelID.Syncing);
        }

        UpsightReward retReward = null;
        bool billboardDismissed = false;

        // Called from both paths; the first call finds one condition unmet and does nothing, and
        // the second completes the flow.
        Action<bool> tryDismiss = delegate (bool timedOut) {
            if (retReward != null && billboardDismissed) {
                Dictionary<string, object> props = new Dictionary<string, object>();
                props.Add("scope", scope);
                LogEvent(kEvDismissRewardedAd, props);
                SaveHandler.IncrementInt(kPrefsNumRewardedAdsWatched);

                if (autoApplyReward) {
                    ApplyReward(retReward);
                }

                if (pauseDuring) {
                    SetPaused(false);
                }

                if (showSyncing) {
                    PanelManager.Instance.DisableScreen(PanelID.Syncing);
                }

                if (onDismissed != null) {
                    onDismissed(scope, retReward, timedOut);
                }
            }
        };
        
        ShowBillboard(scope, delegate (string s, UpsightContentAttributes attribs) {
            if (pauseDuring) {
                SetPaused(true);
            }

            if (onShow != null) {
                onShow(s, attribs);
            }
        }, delegate (string s, bool timedOut) {
            billboardDismissed = true;
            tryDismiss(timedOut);
        },
        false,
        false);

        // One-shot handler: it clears itself before storing the reward, then passes true as the
        // timed-out flag.
        UpsightManager.billboardDidReceiveRewardEvent = delegate (UpsightReward reward) {
            UpsightManager.billboardDidReceiveRewardEvent = null;

            retReward = reward;
            
            tryDismiss(true);
        };
    }

    /// <summary>
    /// On every dismissal, timed out or not, it builds a reward from the given id and quantity with
    /// no signature data, logs it, counts it as a rewarded ad, stamps lastInterstitialAdTime so the
    /// interstitial cooldown restarts, and applies it if requested.
    /// </summary>
    public static void ShowOfflineRewardedAd(string scope, bool autoApplyReward, string rewardId, int quantity = 1, OnRewardedAdShown onShow = null, OnRewardedAdDismissed onDismissed = null) {
        ShowBillboard(scope, delegate (string s, UpsightContentAttributes attribs) {
            if (onShow != null) {
                onShow(s, attribs);
            }
        }, delegate (string s, bool timedOut) {
            Dictionary<string, object> props = new Dictionary<string, object>();
            props.Add("scope", scope);
            props.Add("reward", rewardId);
            props.Add("quantity", quantity);
            props.Add("timedOut", timedOut);

            LogEvent(kEvDismissRewardedAd, props);

            lastInterstitialAdTime = TimerUtils.UnixSecondsNow();

            SaveHandler.IncrementInt(kPrefsNumRewardedAdsWatched);

            UpsightReward reward = new UpsightReward();
            reward.billboardScope = scope;
            reward.productIdentifier = rewardId;
            reward.quantity = quantity;
            reward.signatureData = null;

            if (autoApplyReward) {
                ApplyReward(reward);
            }

            if (onDismissed != null) {
                onDismissed(scope, reward, timedOut);
            }
        }, true, true);
    }

    /// <summary>
    /// On dismissal it logs the interstitial event, stamps the cooldown time, counts the view and
    /// saves PlayerPrefs so the count persists.
    /// </summary>
    public static void ShowInterstitialAd(string scope, OnBillboardShown onShow = null, OnBillboardDismissed onDismissed = null, bool showSyncing = true, bool pauseDuring = true) {
        ShowBillboard(scope, delegate (string s, UpsightContentAttributes attribs) {
            if (onShow != null) {
                onShow(s, attribs);
            }
        }, delegate (string s, bool timedOut) {
            Dictionary<string, object> props = new Dictionary<string, object>();
            props.Add("scope", scope);
            props.Add("timedOut", timedOut);

            LogEvent(kEvDismissInterstitial, props);

            lastInterstitialAdTime = TimerUtils.UnixSecondsNow();

            SaveHandler.IncrementInt(kPrefsNumInterstitialAdsWatched);

            PlayerPrefs.Save();

            if (onDismissed != null) {
                onDismissed(s, timedOut);
            }
        }, showSyncing, pauseDuring);
    }

    /// <summary>
    /// When force_check_billboard_content is set and the SDK has no content, nothing is shown: the
    /// scope's milestone is reset, a timed-out dismissal is logged and onDismissed(scope, true)
    /// runs synchronously. Otherwise it installs one-shot appear and dismiss handlers on
    /// UpsightManager, requests the billboard on the next Unity update and arms the timeout.
    /// </summary>
    public static void ShowBillboard(string scope, OnBillboardShown onShow = null, OnBillboardDismissed onDismissed = null, bool showSyncing = true, bool pauseDuring = true) {
        if (Config.GetBool("force_check_billboard_content")) {
            if (!Upsight.isContentReadyForBillboardWithScope(scope)) {
                logger.Log(string.Format("Tried to show {0} billboard, but content was not ready, so we force closed", scope));
                ResetMilestone(scope);

                Dictionary<string, object> props = new Dictionary<string, object>();
                props.Add("scope", scope);
                props.Add("timedOut", true);

                LogEvent(kEvDismissBillboard, props);

                if (onDismissed != null) {
                    onDismissed(scope, true);
                }

                return;
            }
        }

        if (showSyncing) {
            PanelManager.Instance.EnableScreen(PanelID.Syncing);
        }

        if (pauseDuring) {
            SetPaused(false);
        }


        logger.Log(string.Format("Showing analytics billboard {0}...", scope));

        // Disarms the timeout and clears the appear handler so neither a later appear event nor
        // the timeout can repeat this, then frees unused assets, pauses if requested, mutes audio
        // and forwards to onShow.
        Action<string, UpsightContentAttributes> onUpsightShow = delegate (string s, UpsightContentAttributes attribs) {
            billboardTimeoutTimer.Stop();
            billboardTimeoutTimer.onComplete = null;

            UpsightManager.onBillboardAppearEvent = null;

            Resources.UnloadUnusedAssets();

            logger.Log(string.Format("Analytics billboard {0} shown", scope));

            if (pauseDuring) {
                SetPaused(true);
            }

            ManagersMaster.ToggleAudioMuted(true);

            if (onShow != null) {
                onShow(s, attribs);
            }
        };

        UpsightManager.onBillboardAppearEvent = delegate (string s, UpsightContentAttributes attribs) {
            onUpsightShow(s, attribs);
        };

        // Clears its own handler, then defers teardown to the next Unity update; resetting the
        // milestone there starts requesting content for the next show of this scope.
        Action<string, bool> onUpsightDismiss = delegate (string s, bool timeOut) {
            UpsightManager.onBillboardDismissEvent = null;

            Dispatcher.Instance.OnNextUnityUpdate(delegate {
                // We always want there to be audio when not showing ads
                ManagersMaster.ResetAudioMutedToDefault();

                ResetMilestone(scope);

                logger.Log(string.Format("Analytics billboard {0} dismissed", scope));

                Dictionary<string, object> props = new Dictionary<string, object>();
                props.Add("scope", scope);

                LogEvent(kEvDismissBillboard, props);

                if (pauseDuring) {
                    SetPaused(false);
                }

                if (showSyncing) {
                    PanelManager.Instance.DisableScreen(PanelID.Syncing);
                }

                ManagersMaster.ResetAudioMutedToDefault();

                SaveHandler.IncrementInt(kPrefsNumAdsWatched);

                if (onDismissed != null) {
                    onDismissed(s, timeOut);
                }
            });
        };

        UpsightManager.onBillboardDismissEvent = delegate (string s) {
            onUpsightDismiss(s, false);
        };

        // Disarms any timeout left by an earlier call before a new handler is installed.
        billboardTimeoutTimer.Stop();
        billboardTimeoutTimer.onComplete = null;

        // The request is deferred to the next Unity update, after both handlers above are already
        // in place.
        Dispatcher.Instance.OnNextUnityUpdate(delegate {
            Upsight.prepareBillboard(scope);
        });

        // A duration of zero or less disables the timeout. When it fires, the billboard is
        // destroyed and the show and dismiss paths run directly with null attributes and timedOut
        // true, so callers still get both callbacks.
        if (billboardTimeoutTimer.duration > 0f) {
            billboardTimeoutTimer.onComplete = delegate {
                logger.Log(string.Format("Billboard timeout, content wasn't shown for scope {0}", scope));

                DestroyBillboard(scope);

                onUpsightShow(scope, null);
                onUpsightDismiss(scope, true);
            };
            billboardTimeoutTimer.Restart();
        }
    }

    public static void DestroyBillboard(string scope) {
        Upsight.destroyBillboard(scope);
    }

    /// <summary>
    /// Unpausing always sets the time scale to 1, not to any value that was in effect before
    /// pausing.
    /// </summary>
    static void SetPaused(bool paused) {
        Time.timeScale = paused ? 0f : 1f;
    }

    /// <summary>
    /// Buttons stay registered until removed; a button added twice is ticked once per entry.
    /// </summary>
    public static void AddHideOnNoAdContentButton(HideOnNoAdContent content) {
        hideButtons.Add(content);
    }

    public static void RemoveHideOnNoAdContentButton(HideOnNoAdContent content) {
        hideButtons.Remove(content);
    }
    #endregion
}
