using Xunit;

/// <summary>The tutorial from a new save, the mini-game tutorial panels and the pause menu's exit.</summary>
public class TutorialTests
{
    const string Bakery = "tap 786 1153";

    [Fact]
    public void ANewSaveWalksWelcomeRepairAndTheLootBoxEachScreenWithItsPointersAndNeverAgain()
    {
        string prefs = GameRun.NewPrefsFile();
        using (GameRun game = new GameRun(prefs))
        {
            string shown = game.Do("frames 5", "show Popups", "click Popups/Default_FTUE/Confirm", "show Popups", "click Popups/Default_FTUE_2/Confirm", "frames 60", "show Canvas/FTUE");
            Assert.Contains("Default_FTUE/Title: Welcome to Dumbville!", shown);
            Assert.Contains("Default_FTUE_2/Title: Repair a building", shown);
            Assert.Contains("Canvas/FTUE active", shown);

            shown = game.Do(Bakery, "frames 40", "show Popups", "show chapter_two_repair_building_DumbVille_First/FTUE_Highlight_Darkonator(Clone)", "show chapter_two_repair_building_DumbVille_First/FTUE_Arrow_Down(Clone)",
                "click Popups/Default_FTUE_2/Confirm", "show Canvas/FTUE", "show Map/Shop", "click Demolished/Repair", "show Popups", "show Map/Shop");
            Assert.Contains("Default_FTUE_2/Title: Repairs under way", shown);
            Assert.Contains("FTUE_Highlight_Darkonator(Clone) active", shown);
            Assert.Contains("FTUE_Arrow_Down(Clone) active", shown);
            Assert.Contains("Canvas/FTUE active", shown);
            Assert.Contains("Default_FTUE/Title: The shop is open", shown);
            Assert.Contains("Map/Shop inactive", shown);

            shown = game.Do("click Popups/Default_FTUE/Confirm", "show Map/Shop", "show Popups", "show chapter_three_loot_box_Select_Done/FTUE_Highlight_Darkonator(Clone)", "click Popups/Default_FTUE_2/Confirm",
                "click Map/Collections", "frames 3", "click EquipButton/EquipTab", "click ManagersMaster/UIMaster/Canvas/Map/UICollections/Equip/Items/CosmeticItem(Clone)", "frames 2", "show Canvas/FTUE", "quit");
            Assert.Contains("Map/Shop active", shown);
            Assert.Contains("Default_FTUE_2/Title: Looking good", shown);
            Assert.Contains("FTUE_Highlight_Darkonator(Clone) active", shown);
            Assert.Contains("Canvas/FTUE inactive", shown);
            Assert.Contains("Upsight event ftue.chapter_three_loot_box.complete", game.Output);
        }
        using (GameRun game = new GameRun(prefs))
        {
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
        string shown = game.Do("frames 5", "click Popups/Default_FTUE/Confirm", "click Popups/Default_FTUE_2/Confirm", "click Map/MiniGames", "click UIMiniGameSelect/SkiAdventure_HowToPlay",
            "click UIMiniGameSelect/Close", "frames 60", "show Canvas/FTUE", "show Canvas/Tutorials");

        Assert.Contains("Canvas/FTUE active", shown);
        Assert.Contains("Canvas/Tutorials inactive", shown);
        Assert.DoesNotContain("chapter_two_repair_building.complete", game.Output);
        Assert.Contains("chapter_two_repair_building_DumbVille_First", game.Do(Bakery, "frames 40"));
    }

    [Fact]
    public void AMiniGameTutorialPanelShowsForItsGameOnlyAndThePauseExitWaitsForTheFirstPlaneMission()
    {
        using GameRun game = new GameRun(StoreTests.PrefsAfterTutorial());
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

    [Fact]
    public void ThePlaneChapterEndsTheTutorialAfterARoundOnce()
    {
        using GameRun game = new GameRun(StoreTests.PrefsAfterTutorial());
        string round = "click Map/MiniGames|click UIMiniGameSelect/AeroplaneCruise|frames 2|click UIMiniGameStart/Play|seconds 20|show Popups";
        string shown = game.Do(("frames 5|" + round + "|click Popups/Default_FTUE/Confirm|show Canvas/FTUE").Split('|'));

        Assert.Contains("Default_FTUE/Title: Well flown", shown);
        Assert.Contains("Canvas/FTUE inactive", shown);
        object ftue = game.Static("ManagersMaster", "FTUEManager");
        Assert.Equal(true, ftue.GetType().GetProperty("IsFTUECompleted").GetValue(ftue));
        Assert.DoesNotContain("Well flown", game.Do(("click EOR/Map|frames 3|" + round).Split('|')));
        Assert.Equal(2, game.Output.Split("minigame.AeroplaneCruise.complete").Length - 1);
    }
}
