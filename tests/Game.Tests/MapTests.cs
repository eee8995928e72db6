/*
 * Drives the town map through GameRun sessions built from saves with the tutorial complete: each
 * test sends text commands (frames, taps, drags, pinches, clicks, show) and checks the returned
 * text for names, values and active states. Some tests reach into the running game by reflection,
 * through ManagersMaster's world-space map manager, to reset the camera rig's pan limits or start
 * its snaps. Tests that span closed time quit a session, shift the save's tick times back with
 * Later or add perk records with SavedPerks, and open a new GameRun on the same file. Save and
 * Cash build that JSON, and Later and SavedPerks edit its "strings" and "ints" objects in place.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using Xunit;

/// <summary>
/// The town map: pan and pinch, selecting, repairing, speeding up, collecting, perks, claiming, travel and the
/// hospital, played from a save whose tutorial is complete.
/// </summary>
public class MapTests
{
    // Screen points of a map's buildings at full zoom-out (the game lowers the screen to 945x1680), and of the empty
    // ground just above a selected building, which the camera has zoomed in on.
    const string Station = "tap 159 1153", Hospital = "tap 472 1153", Bakery = "tap 786 1153", Diner = "tap 159 840", Bank = "tap 472 840", Gym = "tap 786 840";
    /// <summary>
    /// Tapping this empty ground while zoomed in on a building deselects it, which shows the map
    /// badges again.
    /// </summary>
    const string BesideSelected = "tap 472 1240";

    [Fact]
    public void OneFingerPansAndTwoFingersZoomWithinTheSceneLimits()
    {
        using GameRun game = new GameRun(Save(0));

        // Dragged far up, the map stops at the pan limit, where the museum's row stands at the diner's height.
        game.Do("frames 60", "drag 472 840 472 1640", "frames 40", Diner, "frames 40");
        Assert.Contains("Name: Museum", game.Do("show BuildingInfo/Name"));

        // Pinched far apart, the zoom stops at its closest: only there does this point show the hospital's lower edge.
        game.Do(BesideSelected, "frames 60", "pinch 472 840 100 1000", "frames 40", "tap 472 1479", "frames 5");
        Assert.Contains("Canvas/Hospital active", game.Do("show Canvas/Hospital"));
    }

    [Fact]
    public void WithTheDefaultPanLimitsTheMapStaysWhereItIs()
    {
        using GameRun game = new GameRun(Save(0));
        game.Do("frames 60");

        // The scene sets the four limits; here they take the class's own defaults, as a scene that leaves them would.
        object pinchZoom = PinchZoom(game), defaults = Activator.CreateInstance(pinchZoom.GetType());
        foreach (string limit in new[] { "panLimitLeft", "panLimitRight", "panLimitUp", "panLimitDown" })
        {
            // GetField finds public fields only, so a limit that is missing or not public would
            // give null and throw here.
            pinchZoom.GetType().GetField(limit).SetValue(pinchZoom, pinchZoom.GetType().GetField(limit).GetValue(defaults));
        }
        // Init runs only after all four limits are written, so it starts from the defaults; the
        // bakery still at its full-zoom-out point shows the map has not moved.
        pinchZoom.GetType().GetMethod("Init").Invoke(pinchZoom, null);
        Assert.Contains("Name: Bakery", game.Do("frames 5", Bakery, "frames 40", "show BuildingInfo/Name"));
    }

    [Fact]
    public void ScriptedSnapsZoomFromTheCurrentViewRunTheirCallbacksAndThenFreeTheMap()
    {
        using GameRun game = new GameRun(Save(0));
        game.Do("frames 60");
        object pinchZoom = PinchZoom(game);
        // The rig's camera; its fieldOfView is the zoom measure checked after the restore.
        object camera = pinchZoom.GetType().GetField("childCamera").GetValue(pinchZoom);

        // The start's last snap zoomed out from the closest zoom; restoring it zooms in from full zoom-out.
        pinchZoom.GetType().GetMethod("RestorePreSnapZoom").Invoke(pinchZoom, new object[] { null });
        game.Do("frames 1");
        // Read one frame after the restore; the (float) unbox requires fieldOfView to be a float.
        Assert.InRange((float)camera.GetType().GetProperty("fieldOfView").GetValue(camera), 12f, 30f);

        // A snap to no place and no zoom still ends, and the snap that its callback starts keeps its own callback.
        bool done = false;
        // second is declared before first because first's lambda captures it; done turns true only
        // if the snap started inside first's callback completes and calls second.
        Action second = () => done = true;
        Action first = () => Snap(pinchZoom, 30f, second);
        game.Do("frames 40");
        Snap(pinchZoom, 0f, first);
        // Eighty frames cover both snaps one after the other; losing either callback would leave
        // done false.
        game.Do("frames 80");
        Assert.True(done);
        // Selecting the bakery afterwards checks that the map takes taps again.
        Assert.Contains("Name: Bakery", game.Do(Bakery, "frames 40", "show BuildingInfo/Name"));
    }

    [Fact]
    public void ATapSelectsABuildingAndSnapsToItAndATapOnTheGroundDeselects()
    {
        using GameRun game = new GameRun(Save(100));

        // Save(100) holds enough for the bakery's cost of 50, so the unlocked Repair button is the
        // one shown.
        string shown = game.Do("frames 60", Bakery, "frames 40", "show BuildingInfo", "show Demolished/Repair", "show HUD/Badges");
        Assert.Contains("Name: Bakery", shown);
        Assert.Contains("Description: Bakes coins while you play", shown);
        Assert.Contains("Cost: 50", shown);
        Assert.Contains("Time: 00:00:30", shown);
        Assert.Contains("Demolished/Repair active", shown);
        // Badges are hidden while a building is selected and come back once the ground tap
        // deselects it.
        Assert.Contains("HUD/Badges inactive", shown);

        // Zoomed in on the bakery, the gym below it is at the bottom of the screen.
        Assert.Contains("Name: Gym", game.Do("tap 472 41", "frames 40", "show BuildingInfo/Name"));
        Assert.Contains("HUD/Badges active", game.Do(BesideSelected, "frames 40", "show HUD/Badges"));
    }

    [Fact]
    public void RepairsSpendTokensRunTheirTimersAndOnceBuiltMoveTheMapOnAndUnlockTheNext()
    {
        // This achieved aeroplane score entry is what meets the diner's mission checked below.
        string prefs = Save(300, ("ach_score_aero_1", "{\"achievementState\":\"Achieved\",\"savedScore\":5}"));
        using (GameRun game = new GameRun(prefs))
        {
            // Repairing the bakery spends its 50 of the 300 tokens, leaving 250.
            string shown = game.Do("frames 60", Bakery, "frames 40", "click Demolished/Repair", "frames 3", "show InConstruction", "show UICurrency",
                BesideSelected, "frames 40", "show Badges/RepairInProgress(Clone)");
            // Either 29 or 30 is accepted, since a second may or may not have passed since the
            // repair began.
            Assert.Matches("Countdown: 00:00:(29|30)", shown);
            Assert.Contains("tokensDisplayText: 250", shown);
            Assert.Contains("RepairInProgress(Clone) active", shown);

            // The diner's mission is met, so it can be repaired too; then the gym.
            shown = game.Do(Diner, "frames 40", "show Mission1/metObject", "click Demolished/Repair", "frames 3", BesideSelected, "frames 40",
                Gym, "frames 40", "click Demolished/Repair", "frames 3", "show UICurrency", "quit");
            Assert.Contains("Mission1/metObject active", shown);
            // 250 less the diner and gym leaves 50, so those two repairs cost 200 together.
            Assert.Contains("tokensDisplayText: 50", shown);
        }
        // The session ended with quit before this rewrite; moving the saved start times back an
        // hour lets the three repairs finish as if the game had stayed closed.
        Later(prefs, TimeSpan.FromHours(1));

        using GameRun next = new GameRun(prefs);
        // With three buildings built, the map swaps its first destruction layer for the second,
        // flags a new map and opens travel to the Snow map.
        string map = next.Do("frames 60", "show Dumbville(Clone)/Destruction0", "show Dumbville(Clone)/Destruction1", "show HUD/newMapNotification",
            Station, "frames 5", "show Travel/Dumbville/Built", "show Travel/Snow/Go");
        Assert.Contains("Destruction0 inactive", map);
        Assert.Contains("Destruction1 active", map);
        Assert.Contains("newMapNotification active", map);
        Assert.Contains("Built: 3", map);
        Assert.Contains("Travel/Snow/Go active", map);
    }

    [Fact]
    public void ALockedRepairAsksForTheMissionsFirstThenForTokens()
    {
        using GameRun game = new GameRun(Save(20));

        // The bank is locked by its missions, so only its locked button shows and its popup asks
        // for them.
        string shown = game.Do("frames 60", Bank, "frames 40", "show Demolished/Repair", "click Demolished/RepairLocked", "frames 3", "show Popups/Default");
        Assert.Contains("Demolished/Repair inactive", shown);
        Assert.Contains("You haven't completed the missions to purchase this!", shown);

        // Confirm closes that popup; the bakery's missions are met, but its cost of 50 is above
        // the 20 held, so its locked button now asks for tokens.
        shown = game.Do("click Popups/Default/Confirm", "frames 3", BesideSelected, "frames 40", Bakery, "frames 40", "click Demolished/RepairLocked", "frames 3",
            "show Popups/Default", "click Popups/Default/Confirm", "frames 3", "show Canvas/Store");
        Assert.Contains("Title: Not Enough Tokens", shown);
        // Confirming the token popup opens the store.
        Assert.Contains("Canvas/Store active", shown);
    }

    [Fact]
    public void AWatchedAdTakesThirtyPercentOffARepair()
    {
        using GameRun game = new GameRun(Save(100));

        // Read right after the bakery's repair starts, so about 30 seconds.
        int before = Seconds(game.Do("frames 60", Bakery, "frames 40", "click Demolished/Repair", "frames 3", "show InConstruction/Countdown"));
        int after = Seconds(game.Do("click InConstruction/SpeedUp", "frames 5", "show InConstruction/Countdown"));

        // Thirty percent of a 30-second repair is 9 seconds; 8 to 10 absorbs the whole-second
        // rounding of the two readings.
        Assert.InRange(before - after, 8, 10);
        // The speed-up has to pass through the ad reward with this name, found in the run's
        // output.
        Assert.Contains("reward=speed_up_repair", game.Output);
    }

    [Fact]
    public void CashBuildingsEarnPerMinuteUpToTheirCapWhileClosedAndCollectingAddsTheCoins()
    {
        using GameRun game = new GameRun(Save(0, ("MapItem_dv_bakery", Cash(TimeSpan.FromHours(1))), ("MapItem_dv_diner", Cash(TimeSpan.FromMinutes(1)))));

        // An hour fills the bakery to its cap of 20, which shows its badge; a minute gives the diner 20 of its 40.
        string shown = game.Do("frames 60", "show Badges/CashActive(Clone)", "click Badges/CashActive(Clone)", "frames 150", "show UICurrency");
        Assert.Contains("CashActive(Clone) active", shown);
        // Starting from 0 tokens, the bakery's collected cap of 20 is the whole balance.
        Assert.Contains("tokensDisplayText: 20", shown);

        // Pulls the diner's pending coins from the collection panel's text; int.Parse throws if
        // the amount is not shown.
        int diner = int.Parse(Regex.Match(game.Do(Diner, "frames 40", "show CoinCollection/Amount"), "Amount: ([0-9]+)").Groups[1].Value);
        shown = game.Do("click CoinCollection/Collect", "frames 150", "show UICurrency", "show CoinCollection/Amount");
        // The minute gives 20; up to 25 allows for the seconds the session ran before the reading.
        Assert.InRange(diner, 20, 25);
        // The diner's coins add onto the bakery's 20, e.g. 21 collected gives 41.
        Assert.Contains("tokensDisplayText: " + (20 + diner), shown);
        Assert.Contains("Amount: 0", shown);
    }

    [Fact]
    public void APerkStartedByAnAdRunsItsMinuteIsSavedAndEnds()
    {
        // A gym already built, so its perk can start without a repair.
        string prefs = Save(0, ("MapItem_dv_gym", "{\"mapItemState\":\"Built\",\"startBuildTime\":0,\"hasBeenSeenByUIOnRepair\":true}"));
        using (GameRun game = new GameRun(prefs))
        {
            string shown = game.Do("frames 60", Gym, "frames 40", "click PerkActivation/Boost", "frames 5", "show PerkActivation", "show PerkActivation/Boost",
                BesideSelected, "frames 40", "show Badges/PerkActive(Clone)", "quit");
            Assert.Contains("Description: All Beans gain 1 life", shown);
            // 59 or 60 depending on whether a second has passed since the boost.
            Assert.Matches("Countdown: 00:00:(59|60)", shown);
            // The boost button hides while the perk runs.
            Assert.Contains("Boost inactive", shown);
            Assert.Contains("PerkActive(Clone) active", shown);
        }
        using (GameRun game = new GameRun(prefs))
        {
            // A fresh session on the same save still hides the button, so the running perk was
            // loaded from the save.
            Assert.Contains("Boost inactive", game.Do("frames 60", Gym, "frames 40", "show PerkActivation/Boost", "quit"));
        }
        // Two minutes outlast the one-minute perk, so the last session finds it ended with a zero
        // countdown and the button back.
        Later(prefs, TimeSpan.FromMinutes(2));

        using GameRun ended = new GameRun(prefs);
        string after = ended.Do("frames 60", Gym, "frames 40", "show PerkActivation", "show PerkActivation/Boost");
        Assert.Contains("Countdown: 00:00:00", after);
        Assert.Contains("Boost active", after);
    }

    [Fact]
    public void RunningPerksGiveALifeAndMultiplyARoundsScoreAndTokensUntilTheyEnd()
    {
        // One round: open Aeroplane Cruise from the map, play 20 seconds, read the end of round
        // and the tokens, then quit so the save is left for the next session.
        string[] round = { "click Map/MiniGames", "click UIMiniGameSelect/AeroplaneCruise", "frames 3", "show UIMiniGameStart", "click UIMiniGameStart/Play", "seconds 20", "show EOR", "show UICurrency", "quit" };
        // The score and token perks are written as running and held, beside the gym perk that
        // Boost starts in the session.
        string prefs = SavedPerks(Save(0, ("MapItem_dv_gym", "{\"mapItemState\":\"Built\",\"startBuildTime\":0,\"hasBeenSeenByUIOnRepair\":true}")), "ScoreIncrease", "TokensIncrease");
        using (GameRun game = new GameRun(prefs))
        {
            string shown = game.Do(new[] { "frames 60", Gym, "frames 40", "click PerkActivation/Boost", "frames 5", BesideSelected, "frames 40" }.Concat(round).ToArray());
            // The gym's perk adds a fourth life to the usual 3.
            Assert.Contains("beanLivesText: 4", shown);
            // The settings' 1.5 times the distance, plus the ring's 50; 1.5 times the two coins, in whole tokens.
            Assert.InRange(GameRun.Number(shown, "EOR/Score"), 135, 165);
            Assert.Contains("tokensDisplayText: 3", shown);
        }
        // Two minutes outlast the gym's one-minute perk, so its extra life is gone in the next
        // round.
        Later(prefs, TimeSpan.FromMinutes(2));

        // Only TokensIncrease2 is stamped now; the score falls back to the plain flight's 100 to
        // 120, so ScoreIncrease no longer applies.
        using (GameRun game = new GameRun(SavedPerks(prefs, "TokensIncrease2")))
        {
            string shown = game.Do(round.Prepend("frames 60").ToArray());
            Assert.Contains("beanLivesText: 3", shown);
            Assert.InRange(GameRun.Number(shown, "EOR/Score"), 100, 120);
            // The balance of 6 includes the 3 kept from the first round.
            Assert.Contains("tokensDisplayText: 6", shown);
        }
    }

    [Fact]
    public void ABuildingRepairedWithACharacterWaitsForItsClaimWhichShowsTheUnlockScreenAndOwnsIt()
    {
        // A bank repair begun an hour ago and not yet seen by the UI: it has finished, so the map
        // shows a character badge waiting to be claimed.
        string bank = "{\"mapItemState\":\"Repairing\",\"startBuildTime\":" + DateTime.Now.AddHours(-1).Ticks + ",\"hasBeenSeenByUIOnRepair\":false,\"currentCashAmount\":0,\"currentProductionTime\":0}";
        using GameRun game = new GameRun(Save(0, ("MapItem_dv_bank", bank)));

        string shown = game.Do("frames 60", "click Badges/CharacterUnlocked(Clone)", "frames 40", "show CharacterUnlocked/Name");
        Assert.Contains("Name: Stumble", shown);
        // Showing the unlock card does not yet grant the character.
        Assert.False((bool)game.Static("CharacterManager", "IsCharacterUnlocked", "Stumble"));

        // After the claim the bank shows coin collection, so it now counts as a built cash
        // building.
        shown = game.Do("click CharacterUnlocked/Claim", "frames 5", "show BuildingInfo/CoinCollection", "click Canvas/Unlock/Open", "frames 5", "show Canvas/Unlock");
        Assert.Contains("CoinCollection active", shown);
        Assert.Contains("Canvas/Unlock active", shown);
        Assert.Matches("Canvas/Unlock/.*: Stumble", shown);
        // Only the claim makes the character owned.
        Assert.True((bool)game.Static("CharacterManager", "IsCharacterUnlocked", "Stumble"));
    }

    [Fact]
    public void TheStationAndASwipeAtFullZoomOutTravelAndALockedMapStaysLocked()
    {
        using GameRun game = new GameRun(Save(0, ("Locked_Snow", "Unlocked")));

        // Locked_Snow saved as Unlocked opens Snow; Egypt has no such entry and stays locked.
        string shown = game.Do("frames 60", Station, "frames 5", "show Canvas/Travel", "show Travel/Snow/Go", "show Travel/Egypt/Go", "show Travel/Egypt/Locked");
        Assert.Contains("Canvas/Travel active", shown);
        Assert.Contains("Snow/Go active", shown);
        Assert.Contains("Egypt/Go inactive", shown);
        Assert.Contains("Egypt/Locked active", shown);

        // Going to Snow closes both the travel screen and its transition within five frames and
        // retitles the map.
        shown = game.Do("click Travel/Snow/Go", "frames 5", "show Canvas/Travel", "show Canvas/TravelTransition", "show Map/mapTitle");
        Assert.Contains("Travel inactive", shown);
        Assert.Contains("TravelTransition inactive", shown);
        Assert.Contains("mapTitle: Snowy Peaks", shown);

        // A swipe to the left goes on to Egypt, which is still locked: its buildings cannot be selected.
        shown = game.Do("frames 40", "drag 800 840 100 840", "frames 40", Bakery, "frames 40", "show Map/mapTitle", "show Map/mapLockIcon", "show HUD/Badges");
        Assert.Contains("mapTitle: Egypt", shown);
        Assert.Contains("mapLockIcon active", shown);
        // Badges still showing means the bakery tap selected nothing on the locked map.
        Assert.Contains("HUD/Badges active", shown);
    }

    [Fact]
    public void TheHospitalBuildingOpensTheHospitalScreen()
    {
        using GameRun game = new GameRun(Save(0));

        string shown = game.Do("frames 60", Hospital, "frames 5", "show Canvas/Hospital", "show Canvas/Map");
        Assert.Contains("Canvas/Hospital active", shown);
        // The hospital screen replaces the map screen rather than opening over it.
        Assert.Contains("Canvas/Map inactive", shown);
    }

    [Fact]
    public void ARepairFinishedWhileClosedUnlocksNoMapAgain()
    {
        string built = "{\"mapItemState\":\"Built\",\"startBuildTime\":0,\"hasBeenSeenByUIOnRepair\":true,\"currentCashAmount\":0,\"currentProductionTime\":0}";
        // Bakery and diner built plus the gym finishing while closed make three built, the count
        // that opened Snow in the repair test; here Snow is already unlocked.
        string repairing = "{\"mapItemState\":\"Repairing\",\"startBuildTime\":" + DateTime.Now.AddHours(-1).Ticks + ",\"hasBeenSeenByUIOnRepair\":false}";
        using GameRun game = new GameRun(Save(0, ("Locked_Snow", "Unlocked"), ("MapItem_dv_bakery", built), ("MapItem_dv_diner", built), ("MapItem_dv_gym", repairing)));

        string shown = game.Do("frames 60", "show HUD/newMapNotification", "show HUD/newMiniGameNotification");
        // The building unlock is logged, but no world unlock, and neither notification shows.
        Assert.Contains("building_unlocked.dumbville", game.Output);
        Assert.DoesNotContain("world_unlocked", game.Output);
        Assert.Contains("newMapNotification inactive", shown);
        Assert.Contains("newMiniGameNotification inactive", shown);
    }

    /// <summary>The map's camera rig.</summary>
    static object PinchZoom(GameRun _game)
    {
        // Walks WorldSpaceMaster, then MapManager, then PinchZoom; GetProperty sees only public
        // properties, and a null at any step throws on the next GetType.
        object world = _game.Static("ManagersMaster", "WorldSpaceMaster");
        object map = world.GetType().GetProperty("MapManager").GetValue(world);
        return map.GetType().GetProperty("PinchZoom").GetValue(map);
    }

    /// <summary>The rig's scripted snap, in its serialized time, to no place and this zoom (0: none).</summary>
    static void Snap(object _pinchZoom, float _zoom, Action _onSnapComplete)
    {
        // The array must match StartSnappingTo's four parameters in order; the Action is passed
        // through as the callback run when the snap ends.
        _pinchZoom.GetType().GetMethod("StartSnappingTo").Invoke(_pinchZoom, new object[] { null, _zoom, -1f, _onSnapComplete });
    }

    /// <summary>A save whose tutorial is complete, with these tokens and saved strings.</summary>
    static string Save(int _tokens, params (string key, string value)[] _strings)
    {
        // Appends the token count to GameRun.TutorialDone's entries before GameRun.Prefs writes
        // the save; Later and SavedPerks read its result as a file path.
        return GameRun.Prefs(GameRun.TutorialDone().Append((GameRun.Tokens, _tokens)), _strings);
    }

    /// <summary>A built cash building whose coins were last counted this long ago.</summary>
    static string Cash(TimeSpan _ago)
    {
        // currentProductionTime is now minus _ago in ticks, so the coins the building has made
        // depend on that gap.
        return "{\"mapItemState\":\"Built\",\"startBuildTime\":0,\"hasBeenSeenByUIOnRepair\":true,\"currentCashAmount\":0,\"currentProductionTime\":" + DateTime.Now.Subtract(_ago).Ticks + "}";
    }

    /// <summary>Time passes while the game is closed: every saved start time moves back by it.</summary>
    static void Later(string _prefs, TimeSpan _time)
    {
        JsonNode save = JsonNode.Parse(File.ReadAllText(_prefs));
        JsonObject strings = save["strings"].AsObject();
        // ToList copies the keys first because the loop assigns into strings, which would
        // otherwise change the collection being enumerated.
        foreach (string key in strings.Select(s => s.Key).ToList())
        {
            // The leading [1-9] skips zero times such as a built building's startBuildTime 0; each
            // match drops by the span's ticks, e.g. one hour subtracts 36,000,000,000.
            strings[key] = Regex.Replace((string)strings[key], "\"(startBuildTime|currentProductionTime|timeTick)\":([1-9][0-9]*)", m => "\"" + m.Groups[1].Value + "\":" + (long.Parse(m.Groups[2].Value) - _time.Ticks));
        }
        File.WriteAllText(_prefs, save.ToJsonString());
    }

    /// <summary>The save with these building perks started now, as BuildingPerkManager and the inventory keep them.</summary>
    static string SavedPerks(string _prefs, params string[] _perks)
    {
        JsonNode save = JsonNode.Parse(File.ReadAllText(_prefs));
        // Null when the save has no SerializedPerks, since casting a missing JsonNode to string
        // gives null.
        string records = (string)save["strings"]["SerializedPerks"];
        foreach (string perk in _perks)
        {
            // Sets the held count to 1 under the key built from the collection's generic type
            // name, so each perk is owned as well as running.
            save["ints"]["Inventory_Inventory+Collection`1[Inventory+BuildingPerkTypes]_" + perk] = 1;
            // Records are joined with ';', each stamped with the current ticks, so every perk
            // starts when the save is written.
            records = (records == null ? "" : records + ";") + "{\"perkType\":\"" + perk + "\",\"timeTick\":" + DateTime.Now.Ticks + "}";
        }
        save["strings"]["SerializedPerks"] = records;
        File.WriteAllText(_prefs, save.ToJsonString());
        // Returns the same path so the call can sit inside new GameRun(...).
        return _prefs;
    }

    static int Seconds(string _shown)
    {
        // e.g. "Countdown: 00:00:21" parses to 21 seconds.
        return (int)TimeSpan.Parse(Regex.Match(_shown, "Countdown: ([0-9:]+)").Groups[1].Value).TotalSeconds;
    }
}
