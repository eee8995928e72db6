using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using Xunit;

/// <summary>Chests, the collection, the free character, achievements, lives and the hospital, the character choice; from saves past the tutorial.</summary>
public class CharacterTests
{
    /// <summary>
    /// This is the path of the first cosmetic tile created in the equip list. Clicking it selects
    /// the first cosmetic offered for the character being viewed: Bow Tie for Goof, Flat Cap for
    /// Numpty.
    /// </summary>
    const string FirstTile = "ManagersMaster/UIMaster/Canvas/Map/UICollections/Equip/Items/CosmeticItem(Clone)";
    /// <summary>
    /// This is the saved state of the first plane achievement. Tests add it when a lost round must
    /// cost a life. Without it, a round costs no life, as
    /// BeforeThePlaneGoalIsSeenALostRoundCostsNoLife checks.
    /// </summary>
    static readonly (string, string) planeGoalSeen = ("ach_score_aero_1", "{\"achievementState\":\"Achieved\",\"savedScore\":3}");
    /// <summary>
    /// These commands open the start screen of the plane mini-game from the map. The final show
    /// prints the screen's state, such as beanLivesText and beanName.
    /// </summary>
    static readonly string[] toStart = { "frames 5", "click Map/MiniGames", "click UIMiniGameSelect/AeroplaneCruise", "frames 3", "show UIMiniGameStart" };
    /// <summary>
    /// These commands press Play and wait 20 seconds with no input. The tests treat that as a lost
    /// round, then print the end-of-round screen. round.Take(1) only presses Play.
    /// </summary>
    static readonly string[] round = { "click UIMiniGameStart/Play", "seconds 20", "show EOR" };

    /// <summary>A save whose tutorial is complete, with these tokens and saved strings; Numpty is the current character.</summary>
    static string Save(int _tokens, params (string key, string value)[] _strings)
    {
        // CurrentCharacterID is put first among the strings. GameRun.Prefs writes the strings in
        // order, so a later pair with the same key replaces it. For example, Save(0,
        // ("CurrentCharacterID", "Dimwit")) saves Dimwit as the current character.
        return GameRun.Prefs(GameRun.TutorialDone().Append((GameRun.Tokens, _tokens)), _strings.Prepend(("CurrentCharacterID", "Numpty")).ToArray());
    }

    /// <summary>Owned characters as saved: id, costume, deaths, sent to hospital now, long ago or (null) never.</summary>
    static (string, string) Owned(params (string id, string costume, int deaths, bool? hospitalisedNow)[] _characters)
    {
        // Each character becomes one JSON object, and the objects are joined with ';'. A null
        // hospital time saves an empty string. true saves the current time, so the stay is still
        // running at start. false saves a fixed time long past, so the stay has already ended when
        // the game starts.
        return ("SerializedCharacters", string.Join(";", _characters.Select(c => new JsonObject
        {
            ["id"] = c.id, ["currentCostumeID"] = c.costume, ["numberOfDeaths"] = c.deaths,
            ["timeHospitalizedString"] = c.hospitalisedNow == null ? "" : (c.hospitalisedNow.Value ? DateTime.Now : new DateTime(2020, 1, 1)).ToBinary().ToString(),
        }.ToJsonString())));
    }

    /// <summary>
    /// This reads the first column of a design table copied beside the test binaries, skipping the
    /// header row. Tests use it to own every character or every cosmetic.
    /// </summary>
    static string[] Ids(string _table) => File.ReadAllLines(Path.Combine(AppContext.BaseDirectory, "Resources/Design/CSV/" + _table + ".csv")).Skip(1).Select(l => l.Split(',')[0]).ToArray();

    static (string, string) Cosmetics(params string[] _ids)
    {
        return ("SerializedCosmetics", string.Join(";", _ids.Select(id => "{\"id\":\"" + id + "\",\"viewState\":1}")));
    }

    /// <summary>
    /// This reads one value from the "strings" section of the prefs file as it stands on disk. It
    /// therefore shows only what the game has written back by then.
    /// </summary>
    static string Saved(string _prefs, string _key) => (string)JsonNode.Parse(File.ReadAllText(_prefs))["strings"][_key];

    /// <summary>
    /// Errors is read by reflection inside this run's load context, so it holds only this run's
    /// errors. It must be called before the run is disposed.
    /// </summary>
    static void NoErrors(GameRun _game) => Assert.Empty((IList)_game.Static("StandIn.EngineHost", "Errors"));

    [Fact]
    public void AChestBoughtWithTokensOpensToARewardOfItsRarityThatIsOwnedAndSaved()
    {
        // With 600 tokens the Epic chest, which costs 500, is affordable. After the purchase, 600
        // - 500 leaves 100, which is too few for another, so NotEnough turns active.
        string prefs = Save(600);
        using GameRun game = new GameRun(prefs);
        string store = game.Do("frames 5", "click Map/Shop", "frames 2", "show EpicChest/Cost", "show EpicChest/NotEnough", "click Gifts/EpicChest", "frames 2", "show UICurrency", "show EpicChest/NotEnough");
        string opened = game.Do("click Unlock/Open", "frames 3", "show Reward/Legendary", "click Reward/Claim", "frames 3", "click Unlock/Close", "show Canvas/Unlock", "quit");
        Match reward = Regex.Match(game.Output, "open_lootbox chest_rarity=Epic reward=(\\w+) .*reward.is_character=(\\w+)");

        Assert.Contains("EpicChest/Cost: 500", store);
        Assert.Contains("EpicChest/NotEnough inactive", store);
        Assert.Contains("tokensDisplayText: 100", store);
        Assert.Contains("EpicChest/NotEnough active", store);
        // The first chest of a rarity gives a reward of that rarity.
        Assert.Contains("Reward/Legendary active", opened);
        Assert.Contains("Unlock inactive", opened);
        Assert.Contains("\"id\":\"" + reward.Groups[1].Value + "\"", Saved(prefs, reward.Groups[2].Value == "True" ? "SerializedCharacters" : "SerializedCosmetics"));
        NoErrors(game);
    }

    [Fact]
    public void TooFewTokensOnlyShowThePopupAndADuplicateRewardBecomesTokens()
    {
        // Every character and every cosmetic is already owned, so whatever the chest gives is a
        // duplicate.
        string prefs = Save(150, Owned(Ids("Characters/CharacterParams").Select(id => (id, "", 0, (bool?)null)).ToArray()), Cosmetics(Ids("CosmeticItems")));
        using GameRun game = new GameRun(prefs);
        // The Rare chest costs more than 150 tokens. It only raises the store popup, and the token
        // count stays unchanged.
        string refused = game.Do("frames 5", "click Map/Shop", "frames 2", "click Gifts/RareChest", "frames 2", "show StorePopup", "show UICurrency", "show Canvas/Unlock");
        string opened = game.Do("click Gifts/CommonChest", "frames 2", "click Unlock/Open", "frames 3", "show Reward/Duplicate", "show UICurrency");
        int duplicate = int.Parse(Regex.Match(opened, "Duplicate/Tokens: (\\d+)").Groups[1].Value);

        Assert.Contains("You don't have enough tokens", refused);
        Assert.Contains("tokensDisplayText: 150", refused);
        // A common character gives 10 tokens, a common cosmetic 5 (ChestDuplicateTokens).
        Assert.Contains(duplicate, new[] { 10, 5 });
        // The Common chest takes 100 of the 150 tokens, leaving 50, and the duplicate adds its
        // tokens back. For example, a duplicate character gives 50 + 10 = 60.
        Assert.Contains("tokensDisplayText: " + (50 + duplicate), opened);
        NoErrors(game);
    }

    [Fact]
    public void TheCollectionListsOwnedCharactersFirstAndEquipsOwnedCosmeticsButOnlyPreviewsLockedOnes()
    {
        // Numpty and Goof are owned and only numpty_hat is owned among cosmetics. The collection
        // should therefore show Numpty, then Goof, then the first locked character, Stumble.
        string prefs = Save(0, Owned(("Numpty", "", 0, null), ("Goof", "", 0, null)), Cosmetics("numpty_hat"));
        using GameRun game = new GameRun(prefs);
        string numpty = game.Do("frames 5", "click Map/Collections", "frames 2", "show UICollections");
        // A leftward drag moves to the next character. Goof owns no Bow Tie, so the tile is marked
        // locked while the model still previews it.
        string goof = game.Do("drag 800 960 300 960", "frames 20", "show UICollections/Name", "click EquipButton/EquipTab", "click " + FirstTile, "show UICollections/cosmeticTitle", "show Equip/Locked", "show Goof(Clone)/Cosmetics/BowTie");
        // A second leftward drag reaches an unowned character. Its footer explains why, and the
        // equip button is hidden.
        string locked = game.Do("click UICollections/CollectionTab", "drag 800 960 300 960", "frames 20", "show UICollections/Name", "show UICollections/Footer", "show UICollections/EquipButton");
        // A single long rightward drag goes back past Goof to Numpty, whose owned Flat Cap is
        // equipped.
        string hat = game.Do("drag 300 960 1300 960", "frames 30", "click EquipButton/EquipTab", "click " + FirstTile, "show UICollections/cosmeticTitle", "show Equip/Locked", "show Numpty(Clone)/Cosmetics/Hat", "quit");

        Assert.Contains("characterLivesCounter: 3", numpty);
        Assert.Contains("beanPerk: Speedy", numpty);
        Assert.Contains("Name: Goof", goof);
        Assert.Contains("cosmeticTitle: Bow Tie", goof);
        Assert.Contains("Equip/Locked active", goof);
        Assert.Contains("BowTie active", goof);
        Assert.Contains("Name: Stumble", locked);
        Assert.Contains("Footer/Text: UNLOCK CHARACTER TO EQUIP", locked);
        Assert.Contains("EquipButton inactive", locked);
        Assert.Contains("cosmeticTitle: Flat Cap", hat);
        Assert.Contains("Hat active", hat);
        Assert.Contains("{\"id\":\"Numpty\",\"currentCostumeID\":\"numpty_hat\"", Saved(prefs, "SerializedCharacters"));
        // Goof's preview of the locked Bow Tie was not saved as its costume.
        Assert.Contains("{\"id\":\"Goof\",\"currentCostumeID\":\"\"", Saved(prefs, "SerializedCharacters"));
        NoErrors(game);
    }

    [Fact]
    public void TakingOffAnExtraLivesCostumeAsksFirstAndConfirmingSendsTheCharacterOutOfLivesToHospital()
    {
        // Numpty wears the helmet with 3 deaths, and Dimwit is current. Numpty still appears first
        // in the collection because owned characters are listed first.
        string prefs = Save(0, planeGoalSeen, ("CurrentCharacterID", "Dimwit"), Owned(("Numpty", "numpty_helmet", 3, null), ("Dimwit", "", 0, null)), Cosmetics("numpty_hat", "numpty_helmet"));
        using GameRun game = new GameRun(prefs);
        string asked = game.Do("frames 5", "click Map/Collections", "frames 2", "show UICollections/characterLivesCounter", "click EquipButton/EquipTab", "click " + FirstTile, "show LivesPopup");
        string cancelled = game.Do("click LivesPopup/Cancel", "show UICollections/cosmeticTitle");
        // Clicking the tile asks again after the cancel. Confirming equips the Flat Cap in place
        // of the helmet. Numpty is then out of lives, so it is written to HospitalList.
        string confirmed = game.Do("click " + FirstTile, "click LivesPopup/Confirm", "show UICollections/cosmeticTitle", "quit");

        Assert.Contains("characterLivesCounter: 4", asked);
        Assert.Contains("LivesPopup active", asked);
        Assert.Contains("cosmeticTitle: Safety Helmet", cancelled);
        Assert.Contains("cosmeticTitle: Flat Cap", confirmed);
        Assert.Equal("Numpty", Saved(prefs, "HospitalList"));
        NoErrors(game);
    }

    [Fact]
    public void EachWatchedAdCountsAndEachThresholdGivesItsCharacterThroughTheUnlockScreen()
    {
        string prefs = Save(0);
        using (GameRun game = new GameRun(prefs))
        {
            // This first run watches one ad. Dimwit's counter shows 1, and Goof stays locked until
            // Dimwit's threshold is passed.
            string one = game.Do("frames 5", "click Map/FreeCharacter", "frames 2", "click Dimwit/Unlocked/Watch", "frames 5", "show FreeCharacters/Dimwit", "show Goof/Locked", "quit");

            Assert.Contains("Dimwit/builtCountTxt: 1", one);
            Assert.Contains("Goof/Locked active", one);
        }
        using (GameRun game = new GameRun(prefs))
        {
            // This second run on the same file starts from the saved count, so Dimwit still shows
            // 1 before the next ad. That ad reaches Dimwit's threshold and opens the unlock screen
            // over a closed free-character panel.
            string dimwit = game.Do("frames 5", "click Map/FreeCharacter", "frames 2", "show FreeCharacters/Dimwit", "click Dimwit/Unlocked/Watch", "frames 5",
                "show Canvas/FreeCharacters", "click Unlock/Open", "frames 3", "show Unlock/Reward", "click Reward/Claim", "frames 3", "click Unlock/Close");
            string goof = game.Do("click Map/FreeCharacter", "frames 2", "show Goof/Unlocked", "click Goof/Unlocked/Watch", "frames 5", "click Unlock/Open", "frames 3", "show Unlock/Reward", "quit");

            Assert.Contains("Dimwit/builtCountTxt: 1", dimwit);
            Assert.Contains("FreeCharacters inactive", dimwit);
            Assert.Contains("Reward/Name: Dimwit", dimwit);
            Assert.Contains("Goof/Unlocked active", goof);
            Assert.Contains("Reward/Name: Goof", goof);
            Assert.Contains("\"id\":\"Dimwit\"", Saved(prefs, "SerializedCharacters"));
            Assert.Contains("\"id\":\"Goof\"", Saved(prefs, "SerializedCharacters"));
            NoErrors(game);
        }
    }

    [Fact]
    public void AThresholdWhoseNextCharacterIsOwnedGivesOnlyItsOwnAndLaterCharactersCountFromThePreviousThreshold()
    {
        // The ad count starts at 1 and Goof is already owned, so the next ad is the one that
        // reaches Dimwit's threshold.
        string prefs = GameRun.Prefs(GameRun.TutorialDone().Append(("WatchedAdsCount", 1)), ("CurrentCharacterID", "Numpty"), Owned(("Numpty", "", 0, null), ("Goof", "", 0, null)));
        using GameRun game = new GameRun(prefs);
        string dimwit = game.Do("frames 5", "click Map/FreeCharacter", "frames 2", "click Dimwit/Unlocked/Watch", "frames 5", "click Unlock/Open", "frames 3", "show Unlock/Reward",
            "click Reward/Claim", "frames 3", "click Unlock/Close");
        // Blunder's 5 ads run on from Goof's 3, which the owned Goof has reached.
        string blunder = game.Do("click Map/FreeCharacter", "frames 2", "click Blunder/Unlocked/Watch", "frames 5", "show FreeCharacters/Blunder", "quit");

        Assert.Contains("Reward/Name: Dimwit", dimwit);
        Assert.Contains("Blunder/builtCountTxt: 1", blunder);
        Assert.Contains("Blunder/totalCountTxt: 2", blunder);
        NoErrors(game);
    }

    [Fact]
    public void ARoundCompletesAchievementsWhoseHeadersShowInTurnAndWhoseBadgesLeadToTheBuildingsTheyUnlock()
    {
        string queued;
        using (GameRun game = new GameRun(Save(0)))
        {
            // Two completed at once (the debug keys of a development build) show one after the other.
            queued = game.Do("frames 5", "key Alpha1", "key Alpha2", "show Canvas/AchiUnlocked", "frames 3", "show Canvas/AchiUnlocked", "frames 3", "show Canvas/AchiUnlocked");
        }
        string prefs = Save(0);
        using (GameRun game = new GameRun(prefs))
        {
            // Only Play is pressed. The loop below polls the achievement header frame by frame
            // while the round runs.
            game.Do(toStart.Concat(round.Take(1)).ToArray());
            string titles = "";
            // The header shows one achievement at a time, so titles are collected over frames. The
            // loop stops once both later titles have appeared, or after 900 frames. In that case
            // the asserts below report whichever title is missing.
            for (int i = 0; i < 900 && !(titles.Contains("total score") && titles.Contains("with Numpty")); i++)
            {
                titles += game.Do("frames 1", "show AchiUnlocked/Header/Title");
            }
            // The badge on the map opens the building the achievement unlocks. Mission1 there is
            // shown as met.
            string diner = game.Do("seconds 20", "click EOR/Map", "frames 5", "click ManagersMaster/UIMaster/Canvas/Map/HUD/Badges/AchievementUnlocked(Clone)",
                "frames 5", "show BuildingInfo/Name", "show Mission1/metObject", "quit");

            // Two completions show as active, still active three frames later (the second header),
            // and then inactive.
            Assert.Equal(new[] { "AchiUnlocked active", "AchiUnlocked active", "AchiUnlocked inactive" }, Regex.Matches(queued, "AchiUnlocked \\w+").Select(m => m.Value));
            Assert.Contains("Title: Earn 3 in a single round", titles);
            Assert.Contains("Title: Earn 20 total score", titles);
            Assert.Contains("Title: Earn a score of 5 with Numpty in a single round", titles);
            Assert.Contains("BuildingInfo/Name: Diner", diner);
            Assert.Contains("Mission1/metObject active", diner);
            NoErrors(game);
        }
        using (GameRun game = new GameRun(prefs))
        {
            // Seen is saved: with the plane goal seen, a round can be left from its pause menu.
            string paused = game.Do(toStart.Concat(new[] { "click UIMiniGameStart/Play", "frames 30", "click HUD_MiniGame/Pause", "frames 2", "show PauseMenu/Exit" }).ToArray());

            Assert.Contains("PauseMenu/Exit active", paused);
            Assert.Contains("\"achievementState\":\"AchievedButNotSeen\"", Saved(prefs, "ach_score_aero_2"));
        }
    }

    [Fact]
    public void ALostRoundTakesALifeAndTheLastSendsTheCharacterToHospitalWhereItCannotPlay()
    {
        // Two saved deaths leave 1 of 3 lives, so the lost round takes the last one.
        string prefs = Save(0, planeGoalSeen, Owned(("Numpty", "", 2, null)));
        using GameRun game = new GameRun(prefs);
        string start = game.Do(toStart);
        string eor = game.Do(round.Append("show EOR/Retry").ToArray());
        string hospital = game.Do("click EOR/Hospital", "frames 3", "show Canvas/Hospital", "click Hospital/Back");
        string again = game.Do(toStart.Append("show UIMiniGameStart/Play").ToArray());

        Assert.Contains("beanLivesText: 1", start);
        Assert.Contains("CharacterInfo/Lives: 0", eor);
        Assert.Contains("EOR/Retry inactive", eor);
        Assert.Contains("Bed1/Patient(Clone)/nameText: Numpty", hospital);
        // The bed's countdown must be under ten minutes, matched as 00:0m:ss.
        Assert.Matches("Timer1: 00:0\\d:\\d\\d", hospital);
        Assert.Contains("beanLivesText: 0", again);
        // With 0 lives, Play is hidden, so the hospitalised character cannot start a round.
        Assert.Contains("UIMiniGameStart/Play inactive", again);
        NoErrors(game);
    }

    [Fact]
    public void BeforeThePlaneGoalIsSeenALostRoundCostsNoLife()
    {
        using GameRun game = new GameRun(Save(0));
        // Without planeGoalSeen in the save, the lost round leaves all 3 lives.
        string eor = game.Do(toStart.Concat(round).ToArray());

        Assert.Contains("CharacterInfo/Lives: 3", eor);
        Assert.Contains("beanLivesText: 3", game.Do("click EOR/ChangeBean", "frames 3", "show UIMiniGameStart"));
    }

    [Fact]
    public void AfterItsTimeACharacterLeavesHospitalWithFullLivesAndTheNextWaitingTakesTheBed()
    {
        // Numpty's stay is long past, while Dimwit, Goof and Blunder are still hospitalised.
        // Dimwit is current, so the game has to switch to Numpty before a round can start.
        string prefs = Save(0, planeGoalSeen, ("CurrentCharacterID", "Dimwit"), ("HospitalList", "Numpty,Dimwit,Goof,Blunder"),
            Owned(("Numpty", "", 3, false), ("Dimwit", "", 3, true), ("Goof", "", 5, true), ("Blunder", "", 5, true)));
        using GameRun game = new GameRun(prefs);
        // Numpty's time ran out while the game was closed: it can be picked at once.
        string start = game.Do(new[] { "frames 5", "click Map/CharacterSelect", "click UICharacterSelect/Numpty", "click UICharacterSelect/Close" }.Concat(toStart.Skip(1)).Append("show UIMiniGameStart/Play").ToArray());
        // The screen point tapped here opens the hospital. Dimwit and Goof fill the two beds,
        // Blunder waits, and Numpty has left.
        string hospital = game.Do("click UIMiniGameStart/Back", "frames 40", "tap 472 1153", "frames 5", "show Canvas/Hospital");

        // No click along the path to Play was refused, so Numpty could be picked straight away.
        Assert.DoesNotContain("not clickable", start);
        Assert.Contains("Bed1/Patient(Clone)/nameText: Dimwit", hospital);
        Assert.Contains("Bed2/Patient(Clone)/nameText: Goof", hospital);
        Assert.Contains("waitingListContainer/Patient(Clone)/nameText: Blunder", hospital);
        Assert.DoesNotContain("nameText: Numpty", hospital);
        Assert.Contains("beanName: Numpty", start);
        Assert.Contains("beanLivesText: 3", start);
        Assert.Contains("UIMiniGameStart/Play active", start);
        NoErrors(game);
    }

    [Fact]
    public void OnlyAnOwnedHealthyCharacterThatIsNotCurrentCanBePickedAndTheGameStartsWithIt()
    {
        // Goof was collected before Dimwit, which the table lists first.
        string prefs = Save(0, planeGoalSeen, ("HospitalList", "Goof"), Owned(("Numpty", "", 0, null), ("Goof", "", 5, true), ("Dimwit", "", 0, null)));
        using GameRun game = new GameRun(prefs);
        // Each of these picks is refused: Numpty because it is current, Goof because it is in
        // hospital, and Stumble because it is not owned.
        string refused = game.Do("frames 5", "click Map/CharacterSelect", "click UICharacterSelect/Numpty", "click UICharacterSelect/Goof", "click UICharacterSelect/Stumble");
        // The first click on Dimwit picks it. The second click hits Dimwit while it is now
        // current, so it is refused. That makes exactly one "not clickable" appear in picked.
        string picked = game.Do(new[] { "click UICharacterSelect/Dimwit", "click UICharacterSelect/Dimwit", "click UICharacterSelect/Close" }.Concat(toStart).Append("quit").ToArray());

        Assert.Contains("not clickable: UICharacterSelect/Numpty", refused);
        Assert.Contains("not clickable: UICharacterSelect/Goof", refused);
        Assert.Contains("not clickable: UICharacterSelect/Stumble", refused);
        Assert.Single(Regex.Matches(picked, "not clickable"));
        Assert.Contains("beanName: Dimwit", picked);
        // The pick is written back to the file as the current character.
        Assert.Equal("Dimwit", Saved(prefs, "CurrentCharacterID"));
        NoErrors(game);
    }
}
