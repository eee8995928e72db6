/*
 * Drives the pre-game screen for the current mini-game: it shows the title and highscore, builds a
 * scrollable row of unlocked characters through the UICharacterScroll base, and shows the selected
 * character's name, lives, perk and play state. OnEnable runs Init only when a mini-game is
 * loaded. LoadCharacters and SetDisplayInfo override base hooks. collectedCharacters is the list
 * they share, indexed the same way as the spawn containers. OnDisable clears the spawned children,
 * so the next enable rebuilds them.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UIMiniGameStart : UICharacterScroll
{
    [SerializeField]
    private Text miniGameTitle = null;
    [SerializeField]
    private Text highscoreText = null;
    [SerializeField]
    private Text beanName = null;
    [SerializeField]
    private Text beanLivesText = null;
    [SerializeField]
    private Text beanPerkText = null;
    [SerializeField]
    private Text beanPerkDescriptionText = null;
    [SerializeField]
    private CharacterShadowMap[] characterShadowPrefabs = null;

    [SerializeField]
    private GameObject playButton = null;
    [SerializeField]
    private GameObject disabledPlayButton = null;
    [SerializeField]
    private Button scoreMultiplierButton = null;
    [SerializeField]
    private Image perkIcn;

    [SerializeField]
    private Button perkAdditionalInfo = null;

    /// <summary>
    /// Rebuilt by LoadCharacters in database order. Its index i matches container i and
    /// characterLocators[i], which is how SetDisplayInfo can read it at current.
    /// </summary>
    private List<CharacterStats> collectedCharacters = new List<CharacterStats>();

    /// <summary>
    /// The number of entries the scroll base shows, read from CharacterManager's
    /// collected-characters list.
    /// </summary>
    public override int DisplayCount
    {
        get { return CharacterManager.CollectedCharactersIterator.Count; }
    }

    private void Awake()
    {
        // Reports a missing serialized button early, because Init and SetDisplayInfo use
        // scoreMultiplierButton without null checks.
        UnityUtil.AssertMissingField("score_mult_button", scoreMultiplierButton);
    }

    private void OnEnable()
    {
        // Without a current mini-game, Init is skipped and the currency button is left as it was.
        if (ManagersMaster.MinigameManager.CurrentMiniGame != null)
        {
            Init(ManagersMaster.MinigameManager.CurrentMiniGame);
            ManagersMaster.UIMaster.UICurrency.ToggleCurrencyBtn(false);
        }

        // Reset on every enable, because TogglePerkInfoButton can leave it disabled.
        perkAdditionalInfo.interactable = true;
    }

    /// <summary>
    /// Usually used to init the character list after finishing a game
    /// </summary>
    public void Init(MiniGame _miniGame)
    {
        miniGameTitle.text = LocManager.Translate(_miniGame.localisationID, true);
        // The highscore is read as a currency stored under the mini-game's highscoreKey.
        highscoreText.text = Inventory.Currencies.Get(_miniGame.highscoreKey).ToString();
        // The scroll opens on the selected character's position in the collected list.
        CreateObjects(CharacterManager.GetCollectedCharacterIndex(CharacterManager.CurrentCharacterID));

        // Both texts use the same ad_score_multiplier config value; for example, 1.5 shows as
        // "1.5x SCORE".
        var popupWindowNotifier = scoreMultiplierButton.GetComponent<PopupWindowNotifierWithPopulate>();
        if (popupWindowNotifier != null)
            popupWindowNotifier.info.message = string.Format("Would you like to watch an ad for a {0}x multiplier", Config.GetFloat("ad_score_multiplier"));

        var scoreMultiplierText = scoreMultiplierButton.GetComponentInChildren<Text>();
        if (scoreMultiplierText != null)
            scoreMultiplierText.text = string.Format("{0}x SCORE", Config.GetFloat("ad_score_multiplier"));
    }

    public void RewardScoreMultiplier()
    {
        // Tested by conversion to bool, so the flag is set only when a mini-game is current.
        if (ManagersMaster.MinigameManager.CurrentMiniGame)
            ManagersMaster.MinigameManager.CurrentMiniGame.WatchAdScoreMultiplier = true;
    }

    public void OnDisable()
    {
        // Destroys the spawned characters and shadows, so re-enabling does not duplicate them.
        characterContainerRectTransform.ClearChildObjects();
    }

    public void OpenHospitalOnceInMap()
    {
        ManagersMaster.UIMaster.PanelManager.SwitchToScreen(PanelID.Map, PanelID.Hospital, null);
    }

    public void ReturnToMap()
    {
        // Unloads the mini-game before returning to the map screen, then resumes the map music
        // category.
        ManagersMaster.MinigameManager.UnloadMiniGame();
        ManagersMaster.UIMaster.PanelManager.ReturnToScreen(PanelID.Map);
        AudioController.UnpauseCategory("Music_Map");
    }

    protected override void LoadCharacters()
    {
        collectedCharacters.Clear();
        // Walks the whole character database and keeps only the characters IsCharacterUnlocked
        // accepts.
        int collectedCharactersCount = CharacterManager.CharacterDataBaseIterator.Length;
        for (int i = 0; i < collectedCharactersCount; ++i)
        {
            string id = CharacterManager.CharacterDataBaseIterator[i].id;
            if (CharacterManager.IsCharacterUnlocked(id))
                collectedCharacters.Add(CharacterManager.GetCharacterStats(id));
        }

        int count = collectedCharacters.Count;
        for (int i = 0; i < count; ++i)
        {
            // i is both the container index and the characterLocators slot.
            GameObject charGO = SpawnCharacterFromID(collectedCharacters[i].id, i);
            CharacterLocators cl = charGO.GetComponent<CharacterLocators>();
            // A character without CharacterLocators is logged, and null is stored in its
            // characterLocators slot.
            if (cl)
            {
                cl.Init();
                cl.EnableCosmetic(collectedCharacters[i].currentCostumeID);
            }
            else
            {
                Debug.LogError("Character with name " + charGO.name + " does not contain a CharacterLocators component");
            }
            characterLocators[i] = cl;
        }
    }

    /// <summary>
    /// When index is changed we update the characters stats with new values
    /// </summary>
    protected override void SetDisplayInfo(int _i)
    {
        // The base call runs first, and the stats are then read at current rather than at _i.
        base.SetDisplayInfo(_i);

        CharacterStats stats = collectedCharacters[current];

        //If the character stats are out of date (e.g. when we removed extra deaths from hospitalised characters) then
        //characters can get stuck in a loop of hopsitalisation. This check gets the character out of that loop.
        bool canPlay = !stats.CheckHospitalisation();
        // A character counted as hospitalised but absent from the hospital's list has its deaths
        // reset to 0 and is allowed to play.
        if (!canPlay && !ManagersMaster.UIMaster.UIHospital.CharacterInHospitalList(stats.id))
        {
            stats.numberOfDeaths = 0;
            canPlay = true;
        }

        // Exactly one of the two play buttons is active at a time.
        playButton.SetActive(canPlay);
        disabledPlayButton.SetActive(!canPlay);

        scoreMultiplierButton.gameObject.SetActive(!stats.Hospitalized);
        HideOnNoAdContent.Enable(!stats.Hospitalized, scoreMultiplierButton.gameObject);

        // Only non-hospitalised characters become current, so browsing hospitalised ones keeps the
        // last playable selection.
        if (!stats.Hospitalized)
            CharacterManager.CurrentCharacterID = stats.id;

        AudioController.Play("UI_Tick");

        beanName.text = stats.characterParams.LocalisedName;
        beanLivesText.text = stats.LivesLeft.ToString();
        beanPerkText.text = stats.characterParams.LocalisedPerk;
        beanPerkDescriptionText.text = stats.characterParams.LocalisedPerkDescription;
        perkIcn.sprite = ManagersMaster.UIMaster.GetSprite(stats.characterParams.perkSpriteName);
        ManagersMaster.FTUEManager.ShowHospitalFtueIfNecessary("chapter_hospital_three_Start");
    }

    public override GameObject SpawnCharacterFromID(string _id, int _containerIndex)
    {
        // The mini-game's shadow prefab goes into the same art container as the character, scaled
        // by scale and placed at the local origin, before the base spawns the character.
        GameObject shadow = Instantiate(GetCharacterShadowPrefab(), containers[_containerIndex].artContainer);
        shadow.transform.localScale = UnityUtil.V3One * scale;
        shadow.transform.localPosition = UnityUtil.V3Zero;
        return base.SpawnCharacterFromID(_id, _containerIndex);
    }

    public void TogglePerkInfoButton(bool _state)
    {
        perkAdditionalInfo.interactable = _state;
    }

    /// <summary>
    /// Pick out the correct character icon to spawn in
    /// </summary>
    public GameObject GetCharacterShadowPrefab()
    {
        // Linear search that returns the first entry whose miniGame matches the current
        // mini-game's type, or null if none matches. It needs a current mini-game.
        for (int i = 0; i < characterShadowPrefabs.Length; i++)
        {
            if (characterShadowPrefabs[i].miniGame == ManagersMaster.MinigameManager.CurrentMiniGame.miniGameType)
            {
                return characterShadowPrefabs[i].gameObject;
            }
        }

        return null;
    }
}
