/*
 * Builds post-tutorial saves and drives the store, offers, ads, popups and debug menu through
 * clicks, checking the HUD, the logged events and state read by reflection. Purchases fail until
 * the test host marks the product paid, so each test calls MarkPaid before the click that should
 * succeed. Non-consumable purchases are checked across a quit and restart on the same prefs file.
 * Ad tests remove the ready video first, to see the button hide and the reward still arrive.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;
using Xunit;

/// <summary>The store and its purchases, the bundle offer, ads, popups with the rate-me questions, the debug menu.</summary>
public class StoreTests
{
    /// <summary>A save whose map chapters of the tutorial are done (past the save gate), with these extra ints and strings (JSON members).</summary>
    public static string PrefsAfterTutorial(string _ints = "", string _strings = "")
    {
        // Tutorial screens marked shown in addition to the three chapters passed to TutorialDone,
        // each saved under an "FTUEShown_" key.
        string[] alsoShown = { "chapter_two_repair_building_DumbVille_First", "chapter_three_loot_box_Select_Done", "chapter_environments_Start", "chapter_environments_Danger" };
        // The caller passes bare JSON members, which are wrapped in braces before parsing:
        // "\"GamesPlayedForFPP\":2" becomes the pair ("GamesPlayedForFPP", 2), and the empty
        // default parses to an empty object that adds nothing.
        IEnumerable<(string, int)> ints = GameRun.TutorialDone("chapter_one_welcome_Start", "chapter_two_repair_building_Start", "chapter_three_loot_box_Start")
            .Concat(alsoShown.Select(s => ("FTUEShown_" + s, 1))).Concat(JsonNode.Parse("{" + _ints + "}").AsObject().Select(i => (i.Key, (int)i.Value)));
        // Every save starts with 150 tokens; string members are parsed the same way as the ints.
        return GameRun.Prefs(ints.Append((GameRun.Tokens, 150)), JsonNode.Parse("{" + _strings + "}").AsObject().Select(s => (s.Key, (string)s.Value)).ToArray());
    }

    static bool Interstitial(GameRun _game)
    {
        return (bool)_game.Static("Analytics", "CanWatchInterstitial");
    }

    [Fact]
    public void StoreTabsAndAPurchaseThatFailsUnpaidAndGrantsWhenPaid()
    {
        using GameRun game = new GameRun(PrefsAfterTutorial());
        // The Gifts tab is clicked twice; the second click is on the open tab and is logged as not
        // clickable. The coin pack is bought before it is marked paid, so this purchase is
        // declined.
        string shown = game.Do("frames 5", "click UICurrency/Plus", "click Store/Tabs/GiftsTab", "frames 2", "show Store/Gifts", "show Store/Coins", "click Store/Tabs/GiftsTab",
            "click Store/Tabs/CoinsTab", "frames 2", "click Store/Coins/currencypack_2", "show Popups", "show UICurrency");

        Assert.Contains("Store/Gifts active", shown);
        Assert.Contains("Store/Coins inactive", shown);
        Assert.Contains("button not clickable: Store/Tabs/GiftsTab", shown);
        Assert.Contains("Upsight event iap.purchase_failed product=currencypack_2 reason=PaymentDeclined", shown);
        Assert.Contains("GenericSingleButton/Message: Sorry, your payment was declined!", shown);
        Assert.Contains("tokensDisplayText: 150", shown);

        // Marks the product paid, so the next purchase of it succeeds.
        game.Static("StandIn.EngineHost", "MarkPaid", "currencypack_2");
        shown = game.Do("click Popups/GenericSingleButton/Confirm", "click Store/Coins/currencypack_2", "show Popups", "show UICurrency");

        Assert.Contains("GenericSingleButton/Message: Thank you! You now have 250 extra coins", shown);
        // 150 tokens plus the 250 from the pack.
        Assert.Contains("tokensDisplayText: 400", shown);
        // The coin pack does not unlock Pyramid Run; the 0 passed in is the default for a missing
        // key.
        Assert.Equal(0, game.Static("SaveHandler", "GetInt", "LockState_PyramidRun", 0));
    }

    [Fact]
    public void PaidNonConsumablesUnlockTheirMapStopInterstitialsAndStayOwnedAfterARestart()
    {
        string prefs = PrefsAfterTutorial();
        using (GameRun game = new GameRun(prefs))
        {
            // Interstitials can be shown before the no-ads product is owned.
            Assert.True(Interstitial(game));
            game.Static("StandIn.EngineHost", "MarkPaid", "noads");
            game.Static("StandIn.EngineHost", "MarkPaid", "minigame2");
            // Both products are already marked paid, so each purchase succeeds; the quit writes
            // the save for the restart below.
            string shown = game.Do("frames 5", "click UICurrency/Plus", "click Store/Coins/noads/NotPurchased/Buy", "click Store/Coins/minigame2", "show Store/Coins/noads", "show Store/Coins/minigame2", "quit");

            Assert.Contains("Store/Coins/noads/Purchased/Label: Purchased", shown);
            Assert.Contains("Store/Coins/minigame2 inactive", shown);
            Assert.False(Interstitial(game));
        }
        using (GameRun game = new GameRun(prefs))
        {
            // On the restart the Buy button of the owned product is expected to be not clickable.
            string shown = game.Do("frames 5", "click UICurrency/Plus", "show Store/Coins/noads", "show Store/Coins/minigame2", "click Store/Coins/noads/NotPurchased/Buy");

            Assert.Contains("Store/Coins/noads/Purchased/Label: Purchased", shown);
            Assert.Contains("Store/Coins/minigame2 inactive", shown);
            Assert.Contains("button not clickable", shown);
            Assert.False(Interstitial(game));
        }
    }

    [Fact]
    public void TheBundleOfferShowsAfterItsGamesWithACountdownAndPaidGivesItsCharacterAndFiveChestsWithPopupsHeld()
    {
        using GameRun game = new GameRun(PrefsAfterTutorial("\"GamesPlayedForFPP\":2"));
        string shown = game.Do("frames 5", "show Popups/Popup_FPP");

        // Any seconds value within the 59th minute passes, so the frames the start takes don't
        // matter.
        Assert.Matches("Popup_FPP/Countdown: 00:59:[0-5]\\d", shown);

        game.Static("StandIn.EngineHost", "MarkPaid", "fpp");
        // After the paid bundle, the unlock screen opens while the popup canvas stays inactive,
        // holding other popups back.
        shown = game.Do("click Popups/Popup_FPP/Buy", "frames 3", "show Canvas/Unlock", "show Canvas/Popups");

        Assert.Contains("Canvas/Unlock active", shown);
        Assert.Contains("Canvas/Popups inactive", shown);
        string opened = "";
        // Six rewards, the character and five chests; each round records the reward name and
        // whether popups are still held, then claims it.
        for (int i = 0; i < 6; i++)
        {
            opened += game.Do("click Unlock/Open", "frames 10", "show Unlock/Reward/Name", "show Canvas/Popups", "click Unlock/Reward/Claim", "frames 10");
        }

        Assert.Contains("Reward/Name: Mishap", opened);
        // Splitting on a marker gives one more piece than the number of times it occurs.
        Assert.Equal(6, opened.Split("Reward/Name: ").Length - 1);
        Assert.Equal(6, opened.Split("Canvas/Popups inactive").Length - 1);
        Assert.True((bool)game.Static("CharacterManager", "IsCharacterUnlocked", "Mishap"));
        shown = game.Do("frames 2", "click Unlock/Open", "show Popups");
        // With every reward claimed, a seventh open is refused and the held purchase message
        // finally shows.
        Assert.Contains("button not clickable: Unlock/Open", shown);
        Assert.Contains("GenericSingleButton/Message: Purchase successful!", shown);
    }

    /// <summary>
    /// Reads a public property when one exists and its value is not null, otherwise a field of that
    /// name.
    /// </summary>
    static object Member(object _target, string _member)
    {
        return _target.GetType().GetProperty(_member)?.GetValue(_target) ?? _target.GetType().GetField(_member).GetValue(_target);
    }

    [Fact]
    public void AnAdButtonHidesWhileNoVideoIsReadyAndItsWatchedVideoRewardsTheCaller()
    {
        using GameRun game = new GameRun(PrefsAfterTutorial());
        game.Do("frames 5");
        // Removes the ready video, so the multiplier button starts hidden; after the 12 seconds
        // below it shows again.
        game.Static("Upsight", "destroyBillboard", "ad_video");
        string shown = game.Do("click Map/MiniGames", "click UIMiniGameSelect/AeroplaneCruise", "frames 2", "show UIMiniGameStart/ScoreMultiplier", "seconds 12", "show UIMiniGameStart/ScoreMultiplier",
            "click UIMiniGameStart/ScoreMultiplier", "frames 3", "click UIMiniGameStart/Play", "frames 2");

        Assert.Contains("ScoreMultiplier inactive", shown);
        Assert.Contains("ScoreMultiplier active", shown);
        Assert.Contains("Upsight billboard ad_video", shown);
        Assert.Contains("Upsight event rewarded_ads.complete", shown);
        Assert.Contains("num_rewarded_ads_watched = 1", shown);
        // The watched video's reward is the score multiplier flag on the mini-game that was
        // started.
        Assert.Equal(true, Member(Member(game.Static("ManagersMaster", "MinigameManager"), "CurrentMiniGame"), "WatchAdScoreMultiplier"));
    }

    [Fact]
    public void AnAdButtonWhoseVideoTimesOutStillReportsTheAdsEndToItsListeners()
    {
        using GameRun game = new GameRun(PrefsAfterTutorial());
        game.Do("frames 5", "click Map/MiniGames", "click UIMiniGameSelect/AeroplaneCruise", "frames 2");
        // What a click on ScoreMultiplier calls, without the frame after it: the video goes before it shows, so it times out.
        game.Static("StandIn.EngineHost", "SendToAll", "Watch", null);
        game.Static("Upsight", "destroyBillboard", "ad_video");
        string shown = game.Do("seconds 12", "click UIMiniGameStart/Play", "frames 2");

        // The timed-out video is still reported as complete, with its reward.
        Assert.Contains("Upsight event rewarded_ads.complete scope=ad_video reward=score_multiplier quantity=1 timedOut=True", shown);
        Assert.Equal(true, Member(Member(game.Static("ManagersMaster", "MinigameManager"), "CurrentMiniGame"), "WatchAdScoreMultiplier"));
    }

    [Fact]
    public void InterstitialsWaitForTheRepairChapterAndTheirCooldown()
    {
        // A fresh save is before the repair chapter, so no interstitial is allowed.
        using (GameRun game = new GameRun(GameRun.NewPrefsFile()))
        {
            game.Do("frames 5");
            Assert.False(Interstitial(game));
        }
        using (GameRun game = new GameRun(PrefsAfterTutorial()))
        {
            game.Do("frames 5");
            Assert.True(Interstitial(game));
            // After this interstitial completes, the cooldown keeps the next one from being
            // allowed.
            game.Static("Analytics", "ShowInterstitialAd", "ad_interstitial", null, null, true, true);

            Assert.Contains("Upsight event interstitial_ad.complete", game.Do("frames 3"));
            Assert.False(Interstitial(game));
        }
    }

    [Fact]
    public void AfterItsGamesTheRateMeQuestionsLeadToTheStorePage()
    {
        using GameRun game = new GameRun(PrefsAfterTutorial("\"GamesPlayedForRateMe\":3,\"HasSeenFPP\":1", "\"ach_score_aero_1\":\"{\\\"achievementState\\\":\\\"Achieved\\\"}\""));
        string shown = game.Do("frames 5", "show Canvas/Popups", "click Map/MiniGames", "click UIMiniGameSelect/AeroplaneCruise", "frames 2", "click UIMiniGameStart/Play", "frames 5",
            "click HUD_MiniGame/Pause", "click PauseMenu/Exit", "frames 3", "show Canvas/Popups", "click Popups/AreYouEnjoyingPopup/Confirm", "show Canvas/Popups", "click Popups/RateUsPopup/Confirm", "show Canvas/Popups");

        // The output is split at each of the four popup-canvas shows and each piece is classified:
        // closed at the start, the enjoy question after the exit, the rate question after
        // confirming, closed after the second confirm.
        Assert.Equal(new[] { "inactive", "AreYouEnjoyingPopup", "RateUsPopup", "inactive" }, shown.Split("Canvas/Popups ").Skip(1).Select(s => s.Contains("inactive") ? "inactive" : s.Contains("RateUsPopup/Title") ? "RateUsPopup" : "AreYouEnjoyingPopup"));
        // Only one URL is opened, the store page.
        Assert.Equal(new[] { "market://details?id=com.standin.game" }, ((System.Collections.IEnumerable)game.Static("StandIn.EngineHost", "OpenedUrls")).Cast<string>());
        // Read from PlayerPrefs directly, so the resolved answer is known to be stored.
        Assert.Equal(1, game.Static("UnityEngine.PlayerPrefs", "GetInt", "HasResolvedRateMe", 0));
    }

    [Fact]
    public void TheDebugMenuAndKeysGiveTokensLivesUnlocksAchievementsAndResetTheSave()
    {
        using GameRun game = new GameRun(GameRun.NewPrefsFile());
        string shown = game.Do("frames 5", "click Popups/Default_FTUE/Confirm", "key Alpha1", "click DebugMenu/Toggle", "click DebugMenu/Panel/AddTokens", "show UICurrency");
        object[] achievements = ((System.Collections.IEnumerable)game.Static("AchievementManager", "AchievementsIterator")).Cast<object>().ToArray();

        // AddTokens adds 10000 to the starting 150.
        Assert.Contains("tokensDisplayText: 10150", shown);
        // By this point the first achievement has already been earned and the second has not.
        Assert.Equal("AchievedButNotSeen", Member(achievements[0], "AchievementState").ToString());
        Assert.Equal("NotAchieved", Member(achievements[1], "AchievementState").ToString());

        game.Do("click DebugMenu/Panel/UnlockAllCharacters", "click DebugMenu/Panel/OneLife", "click DebugMenu/Panel/CompleteAllAchievements");
        object[] characters = ((System.Collections.IEnumerable)game.Static("CharacterManager", "CollectedCharactersIterator")).Cast<object>().ToArray();

        // Unlocking all characters collects every entry of the character database.
        Assert.Equal(((System.Array)game.Static("CharacterManager", "CharacterDataBaseIterator")).Length, characters.Length);
        // OneLife leaves each collected character with exactly one life.
        Assert.All(characters, c => Assert.Equal(1, Member(c, "LivesLeft")));
        Assert.DoesNotContain(achievements, a => Member(a, "AchievementState").ToString() == "NotAchieved");

        // Reset returns to a fresh save: 150 tokens, the welcome screen and a single character.
        shown = game.Do("click DebugMenu/Panel/Reset", "frames 3", "show UICurrency", "show Popups");
        Assert.Contains("tokensDisplayText: 150", shown);
        Assert.Contains("Welcome to Dumbville!", shown);
        Assert.Single((System.Collections.IEnumerable)game.Static("CharacterManager", "CollectedCharactersIterator"));
        // The display that the reset destroyed no longer listens to token changes.
        object currencies = game.Static("Inventory", "Currencies");
        // The event's delegate is read through its private field; its invocation list holds one
        // entry for each listener still subscribed.
        System.Delegate listeners = (System.Delegate)currencies.GetType().GetField("AmountChangedEvent", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(currencies);
        Assert.DoesNotContain(listeners.GetInvocationList(), l => l.Target.Equals(null));
    }
}
