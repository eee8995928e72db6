/*
 * Drives the game through scripted command lists and checks the text each run returns and the
 * game's accumulated output. GameRun wraps one game session over a saved-preferences file: Do
 * takes commands such as "frames", "click", "tap" and "show" and returns what the "show" commands
 * print. Saves come from three places: a new file, StoreTests' after-tutorial save, or
 * PastEarlierChapters here. Some tests close a session with "quit" and open a second GameRun on
 * the same file, so the second session starts from whatever the first one left in the save.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using Xunit;

/// <summary>The tutorial from a new save, its hospital and environments chapters, the mini-game tutorial panels and the pause menu's exit.</summary>
public class TutorialTests
{
    /// <summary>
    /// Tap commands at fixed screen points, named for what the tests tap there and reused across
    /// tests; BesideSelected is the point tapped to leave a selection.
    /// </summary>
    const string Bakery = "tap 786 1153", Diner = "tap 159 840", Station = "tap 159 1153", BesideSelected = "tap 472 1240";

    /// <summary>A save as the game writes it, past the welcome, repair, loot box and plane chapters, with these tokens and saved strings.</summary>
    static string PastEarlierChapters(int _tokens, params (string, string)[] _strings)
    {
        // These screen names go to GameRun.TutorialDone, and its entries get FTUECompleted and the
        // token count appended before they become the save's integer values.
        string[] screens = { "chapter_one_welcome_Start", "chapter_two_repair_building_Start", "chapter_two_repair_building_DumbVille_First", "chapter_three_loot_box_Start", "chapter_three_loot_box_Select_Done", "chapter_plane_End" };
        // The fixed strings come first and _strings follow them. Numpty is the character, and
        // ach_score_aero_1 is already Achieved with savedScore 3.
        return GameRun.Prefs(GameRun.TutorialDone(screens).Append(("FTUECompleted", 1)).Append((GameRun.Tokens, _tokens)),
            new[] { ("CurrentCharacterID", "Numpty"), ("ach_score_aero_1", "{\"achievementState\":\"Achieved\",\"savedScore\":3}") }.Concat(_strings).ToArray());
    }

    [Fact]
    public void ANewSaveWalksWelcomeRepairAndTheLootBoxEachScreenWithItsPointersAndNeverAgain()
    {
        // This file path is kept so the second GameRun below reopens the save that the first
        // session's "quit" left behind.
        string prefs = GameRun.NewPrefsFile();
        using (GameRun game = new GameRun(prefs))
        {
            // Each popup is read with "show" before its Confirm is clicked. The 60 frames let the
            // repair screen come up before Canvas/FTUE is checked.
            string shown = game.Do("frames 5", "show Popups", "click Popups/Default_FTUE/Confirm", "show Popups", "click Popups/Default_FTUE_2/Confirm", "frames 60", "show Canvas/FTUE");
            Assert.Contains("Default_FTUE/Title: Welcome to Dumbville!", shown);
            Assert.Contains("Default_FTUE_2/Title: Repair a building", shown);
            Assert.Contains("Canvas/FTUE active", shown);

            // After the bakery tap, the pointer clones are checked while the repair popup is still
            // open. Map/Shop is checked once the repair starts, and again after the shop popup
            // appears, to show it stays hidden until that popup is confirmed.
            shown = game.Do(Bakery, "frames 40", "show Popups", "show chapter_two_repair_building_DumbVille_First/FTUE_Highlight_Darkonator(Clone)", "show chapter_two_repair_building_DumbVille_First/FTUE_Arrow_Down(Clone)",
                "click Popups/Default_FTUE_2/Confirm", "show Canvas/FTUE", "show Map/Shop", "click Demolished/Repair", "show Popups", "show Map/Shop");
            Assert.Contains("Default_FTUE_2/Title: Repairs under way", shown);
            Assert.Contains("FTUE_Highlight_Darkonator(Clone) active", shown);
            Assert.Contains("FTUE_Arrow_Down(Clone) active", shown);
            Assert.Contains("Canvas/FTUE active", shown);
            Assert.Contains("Default_FTUE/Title: The shop is open", shown);
            Assert.Contains("Map/Shop inactive", shown);

            // Confirming the shop popup brings Map/Shop back. Equipping a cosmetic item from the
            // Collections tab ends the loot box chapter and closes Canvas/FTUE.
            shown = game.Do("click Popups/Default_FTUE/Confirm", "show Map/Shop", "show Popups", "show chapter_three_loot_box_Select_Done/FTUE_Highlight_Darkonator(Clone)", "click Popups/Default_FTUE_2/Confirm",
                "click Map/Collections", "frames 3", "click EquipButton/EquipTab", "click ManagersMaster/UIMaster/Canvas/Map/UICollections/Equip/Items/CosmeticItem(Clone)", "frames 2", "show Canvas/FTUE", "quit");
            Assert.Contains("Map/Shop active", shown);
            Assert.Contains("Default_FTUE_2/Title: Looking good", shown);
            Assert.Contains("FTUE_Highlight_Darkonator(Clone) active", shown);
            Assert.Contains("Canvas/FTUE inactive", shown);
            // Analytics events appear in game.Output rather than in the text Do returns.
            Assert.Contains("Upsight event ftue.chapter_three_loot_box.complete", game.Output);
        }
        using (GameRun game = new GameRun(prefs))
        {
            // The reopened save shows neither the tutorial canvas nor a popup, and the shop stays
            // visible, so the finished chapters do not run again.
            string shown = game.Do("frames 5", "show Canvas/FTUE", "show Canvas/Popups", "show Map/Shop");
            Assert.Contains("Canvas/FTUE inactive", shown);
            Assert.Contains("Canvas/Popups inactive", shown);
            Assert.Contains("Map/Shop active", shown);
        }
    }

    [Fact]
    public void AScreenThatWaitsForItsStepStaysAfterItsPopupAndHoldsOffTheMiniGameTutorials()
    {
        using GameRun game = new GameRun(GameRun.NewPrefsFile());
        // The repair screen is waiting for its bakery tap while a mini-game's how-to-play is
        // opened and closed. The asserts check that this panel stays hidden and the chapter stays
        // open.
        string shown = game.Do("frames 5", "click Popups/Default_FTUE/Confirm", "click Popups/Default_FTUE_2/Confirm", "click Map/MiniGames", "click UIMiniGameSelect/SkiAdventure_HowToPlay",
            "click UIMiniGameSelect/Close", "frames 60", "show Canvas/FTUE", "show Canvas/Tutorials");

        Assert.Contains("Canvas/FTUE active", shown);
        Assert.Contains("Canvas/Tutorials inactive", shown);
        Assert.DoesNotContain("chapter_two_repair_building.complete", game.Output);
        // The screen that was held still answers its step: tapping the bakery afterwards brings up
        // the next repair screen.
        Assert.Contains("chapter_two_repair_building_DumbVille_First", game.Do(Bakery, "frames 40"));
    }

    [Fact]
    public void AMiniGameTutorialPanelShowsForItsGameOnlyAndThePauseExitWaitsForTheFirstPlaneMission()
    {
        using GameRun game = new GameRun(StoreTests.PrefsAfterTutorial());
        // The SkiAdventure panel opens and closes. Starting AeroplaneCruise afterwards shows no
        // panel of its own, and its pause menu hides Exit while the plane achievement is unmet.
        string shown = game.Do("frames 5", "click Map/MiniGames", "click UIMiniGameSelect/SkiAdventure_HowToPlay", "show Canvas/Tutorials", "click Tutorials/SkiAdventure/Close", "show Canvas/Tutorials",
            "click UIMiniGameSelect/AeroplaneCruise", "frames 2", "click UIMiniGameStart/Play", "frames 5", "click HUD_MiniGame/Pause", "show PauseMenu/Exit");

        Assert.Contains("Tutorials/SkiAdventure/Text: How to play SkiAdventure", shown);
        Assert.DoesNotContain("Tutorials/AeroplaneCruise/Text", shown);
        Assert.Contains("Canvas/Tutorials inactive", shown);
        Assert.Contains("PauseMenu/Exit inactive", shown);

        using GameRun achieved = new GameRun(StoreTests.PrefsAfterTutorial("", "\"ach_score_aero_1\":\"{\\\"achievementState\\\":\\\"Achieved\\\"}\""));
        shown = achieved.Do("frames 5", "click Map/MiniGames", "click UIMiniGameSelect/AeroplaneCruise", "frames 2", "click UIMiniGameStart/Play", "frames 5", "click HUD_MiniGame/Pause", "show PauseMenu/Exit");
        Assert.Contains("PauseMenu/Exit active", shown);
    }

    /// <summary>The settings' multiplier of the score goals, read again as the game does on a settings update.</summary>
    static void ScoreGoalMultiplier(GameRun _game, string _multiplier)
    {
        ((Dictionary<string, string>)_game.Static("Upsight", "managedVariables"))["achievement_score_required_multiplier"] = _multiplier;
        // The settings dictionary is changed first, then the achievement manager rereads it.
        // Without the reread, the new multiplier would not reach the score goals.
        _game.Static("AchievementManager", "UpdateAchievementRemoteVariables");
    }

    [Fact]
    public void ThePlaneChapterAsksForTheGoalUntilARoundReachesItThenEndsTheTutorialOnce()
    {
        using GameRun game = new GameRun(StoreTests.PrefsAfterTutorial());
        // IsFTUECompleted is read by reflection on this object after each round.
        object ftue = game.Static("ManagersMaster", "FTUEManager");
        // One full plane round: start it, play 20 seconds, read and confirm the end popup, then
        // return to the map. The string is split on '|' into commands.
        string[] round = "click Map/MiniGames|click UIMiniGameSelect/AeroplaneCruise|frames 2|click UIMiniGameStart/Play|seconds 20|show Popups|click Popups/Default_FTUE/Confirm|show Canvas/FTUE|click EOR/Map|frames 3".Split('|');

        // A round scores about 110: the plane goal of 3 is raised above it for the first round only.
        ScoreGoalMultiplier(game, "100");
        // Only the first round needs the extra frames that let the map load.
        string below = game.Do(round.Prepend("frames 5").ToArray());
        Assert.Contains("Default_FTUE/Title: Keep flying", below);
        Assert.Contains("Canvas/FTUE inactive", below);
        Assert.Equal(false, ftue.GetType().GetProperty("IsFTUECompleted").GetValue(ftue));

        // With multiplier 1, the goal of 3 stays below a round's score of about 110, so this round
        // reaches it.
        ScoreGoalMultiplier(game, "1");
        string reached = game.Do(round);
        Assert.Contains("Default_FTUE/Title: Well flown", reached);
        Assert.Contains("Canvas/FTUE inactive", reached);
        Assert.Equal(true, ftue.GetType().GetProperty("IsFTUECompleted").GetValue(ftue));

        // A third round shows neither popup, so the tutorial ends only once.
        Assert.DoesNotMatch("Well flown|Keep flying", game.Do(round));
        // Splitting on the event name gives one more piece than there are matches; three rounds
        // log three completions.
        Assert.Equal(3, game.Output.Split("minigame.AeroplaneCruise.complete").Length - 1);
    }

    [Fact]
    public void TheHospitalChaptersShowAtTheEndOfTheLastLifeOnTheMapAndAtTheCharacterChoiceWhichPointsToTheHospitalOnce()
    {
        using GameRun game = new GameRun(PastEarlierChapters(0, ("SerializedCharacters", "{\"id\":\"Numpty\",\"currentCostumeID\":\"\",\"numberOfDeaths\":2,\"timeHospitalizedString\":\"\"}")));
        // These commands open the plane game's start screen. They are reused so each visit is
        // compared with the one before.
        string[] toStart = { "click Map/MiniGames", "click UIMiniGameSelect/AeroplaneCruise", "frames 3" };
        string lost = game.Do(new[] { "frames 5" }.Concat(toStart).Concat(new[] { "click UIMiniGameStart/Play", "seconds 20", "show Popups", "click Popups/Default_FTUE/Confirm", "click EOR/Hospital", "frames 3",
            "show Popups", "click Popups/Default_FTUE/Confirm", "click Hospital/Back", "frames 3", "show Canvas/FTUE" }).ToArray());
        // On the second visit the character is resting: the start screen shows Resting and then
        // points at the disabled Play, and clicking it opens the hospital.
        string resting = game.Do(toStart.Concat(new[] { "show Popups", "click Popups/Default_FTUE/Confirm", "frames 2", "show Popups", "show chapter_hospital_three_Go_To/FTUE_Highlight_Darkonator(Clone)",
            "show chapter_hospital_three_Go_To/FTUE_Arrow_Down(Clone)", "click Popups/Default_FTUE_2/Confirm", "show Canvas/FTUE", "click UIMiniGameStart/DisabledPlay", "frames 3", "show Canvas/Hospital", "show Popups",
            "click Popups/Default_FTUE/Confirm", "show Canvas/FTUE", "click Hospital/Back", "frames 3" }).ToArray());
        // A third visit shows neither the tutorial canvas nor a popup, so the pointer to the
        // hospital appears once.
        string again = game.Do(toStart.Concat(new[] { "show Canvas/FTUE", "show Canvas/Popups" }).ToArray());

        Assert.Contains("Default_FTUE/Title: Out of lives", lost);
        Assert.Contains("Default_FTUE/Title: The hospital", lost);
        Assert.Contains("Canvas/FTUE inactive", lost);
        Assert.Contains("Default_FTUE/Title: Resting", resting);
        Assert.Contains("Default_FTUE_2/Title: Visit the hospital", resting);
        Assert.Contains("FTUE_Highlight_Darkonator(Clone) active", resting);
        Assert.Contains("FTUE_Arrow_Down(Clone) active", resting);
        Assert.Contains("Canvas/FTUE active", resting);
        Assert.Contains("Canvas/Hospital active", resting);
        Assert.Contains("Default_FTUE/Title: Back soon", resting);
        Assert.Contains("Canvas/FTUE inactive", resting);
        Assert.Contains("Upsight event ftue.chapter_hospital_three.complete", game.Output);
        Assert.Contains("Canvas/FTUE inactive", again);
        Assert.Contains("Canvas/Popups inactive", again);
    }

    [Fact]
    public void TheEnvironmentsChapterShowsOnceAQuarterOfTheFirstMapIsBuiltWaitsForTheStationAndNeverAgain()
    {
        // The bakery is already built and 100 tokens are saved, enough for the diner's repair in
        // the first session.
        string prefs = PastEarlierChapters(100, ("MapItem_dv_bakery", "{\"mapItemState\":\"Built\",\"startBuildTime\":0,\"hasBeenSeenByUIOnRepair\":true,\"currentCashAmount\":0,\"currentProductionTime\":0}"));
        using (GameRun game = new GameRun(prefs))
        {
            // Repairing the diner does not yet start the environments chapter; Canvas/FTUE stays
            // inactive.
            Assert.Contains("Canvas/FTUE inactive", game.Do("frames 60", Diner, "frames 40", "click Demolished/Repair", "frames 3", BesideSelected, "frames 40", "show Canvas/FTUE", "quit"));
        }
        // An hour passes while the game is closed: the diner's repair is done, two of the five buildings are built.
        JsonNode save = JsonNode.Parse(File.ReadAllText(prefs));
        // Only startBuildTime is rewritten, one hour of ticks earlier. For example, 900000000000
        // becomes 864000000000, since TicksPerHour is 36000000000.
        save["strings"]["MapItem_dv_diner"] = Regex.Replace((string)save["strings"]["MapItem_dv_diner"], "\"startBuildTime\":(\\d+)", m => "\"startBuildTime\":" + (long.Parse(m.Groups[1].Value) - TimeSpan.TicksPerHour));
        File.WriteAllText(prefs, save.ToJsonString());

        using (GameRun game = new GameRun(prefs))
        {
            // The chapter's popup appears on load. The station tap then brings "Stay safe", and
            // the later bakery and beside taps must not bring it back.
            string shown = game.Do("frames 60", "show Popups", "click Popups/Default_FTUE_2/Confirm", "show Canvas/FTUE", "show Canvas/Popups", Station, "frames 40", "show Popups", "click Popups/Default_FTUE/Confirm",
                "show Canvas/FTUE", Bakery, "frames 40", BesideSelected, "frames 40", "show Canvas/FTUE");

            Assert.Contains("Default_FTUE_2/Title: New places", shown);
            Assert.Contains("Canvas/FTUE active", shown);
            Assert.Contains("Canvas/Popups inactive", shown);
            Assert.Contains("Default_FTUE/Title: Stay safe", shown);
            // The three "show Canvas/FTUE" results in order: active while waiting for the station,
            // inactive after "Stay safe", and still inactive after the other taps.
            Assert.Equal(new[] { "active", "inactive", "inactive" }, Regex.Matches(shown, "Canvas/FTUE (\\w+)").Select(m => m.Groups[1].Value));
            // The begin event is logged exactly once even though the save was loaded twice.
            Assert.Single(Regex.Matches(game.Output, "ftue.chapter_environments.begin"));
            Assert.Contains("ftue.chapter_environments.complete", game.Output);
        }
    }
}
