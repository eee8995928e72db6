/*
 * Drives the end-of-round popup. Init builds a copy of the current character and fills in the
 * names, lives and score while blocking input. OnEnable fills in the best score and starts the
 * tutorial and shadow setup. Animation callbacks then step through the life-loss sequence:
 * AddDeath, LifeTallyComplete and ShowTopNav, which UIEORNotifier forwards here. LifeTallyComplete
 * unblocks input and shows the retry or hospital buttons, and tallyCompleted makes it run once per
 * enable, so both the skip path and the animation path can reach it. Each navigation method fires
 * the static onGameRestart before resetting or unloading the mini game.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

//--------------------------------------------------------------------------
/// <summary>
/// The logic for the end-of-round screen.
/// </summary>
public class UIEOR : MonoBehaviour
{
    /// <summary>
    /// Static so listeners need no reference to this screen; it is raised by
    /// ReturnToCharacterSelect, ReturnToMap, GoToHospital and UIGenericPause.Quit, each time before
    /// the mini game is reset or unloaded.
    /// </summary>
    public delegate void GameRestart();
    public static GameRestart onGameRestart;

    [SerializeField]
    private Animator animator;

    [SerializeField]
    private Transform characterContainer;
    [SerializeField]
    private GameObject scoreBoostedBadge;

    [SerializeField]
    private Animator ambulanceAnimator;
    [SerializeField]
    private Animator navAnimator;
    [SerializeField]
    private Animator topNavAnimator;
    [SerializeField]
    private Animator characterInfoAnim;

    [SerializeField]
    private GameObject changeBeanButton;
    [SerializeField]
    private GameObject retryScoreBoostButton;
    [SerializeField]
    private GameObject retryButton;
    [SerializeField]
    private GameObject hospitalButton;

    [SerializeField]
    private Text scoreText;
    [SerializeField]
    private Text yourBestText;
    [SerializeField]
    private Text[] characterNameTexts;
    [SerializeField]
    private Text characterLivesText;

    [SerializeField]
    private Button skipButton;

    /// <summary>
    /// False from OnEnable until LifeTallyComplete finishes; it keeps LifeTallyComplete from
    /// running twice and stops Update from skipping once the buttons are shown.
    /// </summary>
    private bool tallyCompleted;
    /// <summary>
    /// Set by Init and cleared in OnDisable; the life-loss, tally and ambulance methods read it.
    /// </summary>
    private CharacterStats currentCharacterStats;
    /// <summary>
    /// Animator on the character copy made in Init; OnEnable uses its GameObject for the shadow
    /// setup, so Init has to have run before the first enable.
    /// </summary>
    private Animator characterAnimator;

    //----------------------------------------------------------------------
    /// <summary>
    /// Called whenever the popup is enabled.  Sets up the label
    /// and button information.
    /// </summary>
    private void OnEnable()
    {
        scoreText.text = Inventory.Currencies.Get(Inventory.CurrencyTypes.CurrentScore).ToString();

        // Mini game types with no case here leave the best-score label showing whatever text it
        // already had.
        switch (ManagersMaster.MinigameManager.CurrentMiniGame.miniGameType)
        {
            case MiniGameType.AeroplaneCruise:
                yourBestText.text = Inventory.Currencies.Get(Inventory.CurrencyTypes.AeroplaneCruise_HighScore).ToString();
                break;
            case MiniGameType.PyramidRun:
                yourBestText.text = Inventory.Currencies.Get(Inventory.CurrencyTypes.PyramidRun_HighScore).ToString();
                break;
            case MiniGameType.SkiAdventure:
                yourBestText.text = Inventory.Currencies.Get(Inventory.CurrencyTypes.SkiAdventure_Highscore).ToString();
                break;
            case MiniGameType.SpaceDrift:
                yourBestText.text = Inventory.Currencies.Get(Inventory.CurrencyTypes.SpaceDrift_HighScore).ToString();
                break;
        }

        // While this achievement is still locked, the minimum-score tutorial chapter is reset
        // before being offered, so it is offered afresh each round; once unlocked, the end chapter
        // is offered instead.
        if (AchievementManager.GetAchievement("ach_score_aero_1").AchievementState == AchievementState.Locked)
        {
            ManagersMaster.FTUEManager.ResetChapter(ManagersMaster.FTUEManager.GetScreen("chapter_plane_min_Minimum"));
            ManagersMaster.FTUEManager.ShowScreenIfNecessary("chapter_plane_min_Minimum");
        }
        else
        {
            ManagersMaster.FTUEManager.ShowScreenIfNecessary("chapter_plane_End");
        }

        StartCoroutine(SetShadowFaceCameraAfterDelay(characterAnimator.gameObject, 0.1f));

        AudioController.Play("UI_EOR_Popup");
        // Re-arms the tally for this showing: Update may skip again and LifeTallyComplete will run
        // once more.
        tallyCompleted = false;
        skipButton.interactable = true;
    }

    private void OnDisable()
    {
        currentCharacterStats = null;
        // Releases the input block and back-button lock taken in Init, in case the screen closes
        // before LifeTallyComplete has released them.
        PanelManager.Instance.DisableScreen(PanelID.BlockInput);
        AndroidBackButtonHandler.enabled = true;
    }

    private void Update()
    {
        // Any press during the life-loss sequence jumps straight to the buttons; after the tally,
        // presses reach the buttons normally.
        if(InputUtil.MousePressed() && !tallyCompleted)
            SkipToNav();
    }

    public void Init(CharacterStats _characterStats)
    {
        // Input and the Android back button stay locked until LifeTallyComplete or OnDisable
        // releases them.
        PanelManager.Instance.EnableScreen(PanelID.BlockInput);
        AndroidBackButtonHandler.enabled = false;

        currentCharacterStats = _characterStats;

        for (int i = 0; i < characterNameTexts.Length; ++i)
            characterNameTexts[i].text = currentCharacterStats.characterParams.LocalisedName;

        // The maximum is the rarity's base life count plus any ExtraLives perk amount.
        float maxLives = CharacterParams.GetNumLives(CharacterManager.CurrentCharacterParams.rarity) +
            ManagersMaster.PerkManager.GetActivePerkAmount(PerkTypes.ExtraLives);

        // Shows the count from before this round's death, which AddDeath later replaces with
        // LivesLeft. Example: LivesLeft 1 with a maximum of 3 shows 2, then AddDeath shows 1;
        // LivesLeft 0 shows 1, and the lower bound keeps the label from starting below one.
        float livesLeft = Mathf.Clamp(currentCharacterStats.LivesLeft + 1, 1, maxLives);

        characterLivesText.text = livesLeft.ToString();

        scoreText.text = Inventory.Currencies.Get(Inventory.CurrencyTypes.CurrentScore).ToString();
        // The badge follows the multiplier flag that ScoreMultiplierPressed sets before
        // restarting.
        scoreBoostedBadge.SetActive(ManagersMaster.MinigameManager.CurrentMiniGame.WatchAdScoreMultiplier);

        // Removes the previous round's character before spawning the prefab found at
        // Characters/Prefabs/<character id>/<prefab name>.
        characterContainer.ClearChildObjects();
        string path = "Characters/Prefabs/" + CharacterManager.CurrentCharacterID + "/" + CharacterManager.CurrentCharacterParams.prefab;
        GameObject copy = Instantiate(GameObjectManager.GetPrefab(path), characterContainer, false);

        CharacterLocators locators = copy.GetComponent<CharacterLocators>();
        if (locators)
        {
            locators.Init();
            // Locators are optional on a prefab; without them no costume is applied.
            locators.EnableCosmetic(CharacterManager.CurrentCharacterStats.currentCostumeID);
        }

        copy.SetLayerRecursive(5);

        // Kept for AddDeath's EOR trigger and for OnEnable's shadow coroutine.
        characterAnimator = copy.GetComponent<Animator>();
    }

    public void ReturnToCharacterSelect()
    {
        if(onGameRestart != null)
            onGameRestart();
        
        ManagersMaster.MinigameManager.ResetCurrentMiniGame();
        AudioController.UnpauseCategory("Music_Map");
    }

    public void ReturnToMap()
    {
        if (onGameRestart != null)
            onGameRestart();
        
        ManagersMaster.MinigameManager.UnloadMiniGame();
        characterContainer.ClearChildObjects();
        ManagersMaster.UIMaster.PanelManager.ReturnToScreen(PanelID.Map);
        ManagersMaster.UIMaster.PanelManager.DisableScreen(PanelID.EOR);
        AudioController.UnpauseCategory("Music_Map");
    }

    public void Restart()
    {
        // Fires onGameRestart and resets the mini game before the character copy is cleared and
        // the game is started again.
        ReturnToCharacterSelect();
        characterContainer.ClearChildObjects();
        ManagersMaster.MinigameManager.StartMiniGame();
    }
    
    public void GoToHospital()
    {
        // Set before onGameRestart fires and the mini game unloads, so anything those calls run
        // can already read it.
        UIMap.IsEnteringHospitalFromEOR = true;

        if (onGameRestart != null)
            onGameRestart();
        
        ManagersMaster.MinigameManager.UnloadMiniGame();
        AudioController.UnpauseCategory("Music_Map");
    }

    /// <summary>
    /// Mark one of the life ticks as being available.  If we were to exit early,  the
    /// code here should NOT depend on having already provided the UI.
    /// </summary>
    public void BeginLifeLoss()
    {
        // With the tutorial overlay up, the loss animation is skipped and the tally completes at
        // once, with the nav playing at normal speed.
        if (ManagersMaster.UIMaster.PanelManager.IsScreenEnabled(PanelID.FTUE))
        {
            LifeTallyComplete();
            return;
        }

        // The last-life clip plays when HasLivesRemaining is false; both clips restart from the
        // beginning of layer 0.
        if (currentCharacterStats.HasLivesRemaining())
            characterInfoAnim.Play("LifeLoss", 0, 0f);
        else
            characterInfoAnim.Play("LifeLoss_Last", 0, 0f);

        AudioController.Play("EOR_Deduct");
    }
    
    /// <summary>
    /// Notify the class that everything has been moved into place;
    /// we can now pop in the buttons and stuff.
    /// </summary>
    public void LifeTallyComplete(bool quickNavAppearance = false)
    {
        // A second call returns here, as when the skip path has already completed the tally before
        // the animation's own event arrives.
        if (tallyCompleted)
            return;
        
        PanelManager.Instance.DisableScreen(PanelID.BlockInput);
        AndroidBackButtonHandler.enabled = true;

        // With lives left, the retry and score-boost buttons and the top nav show; with none, the
        // hospital button and its tutorial chapter show instead.
        bool showRetry = currentCharacterStats.HasLivesRemaining();
        if (!showRetry)
            ManagersMaster.FTUEManager.ShowHospitalFtueIfNecessary("chapter_hospital_Start");
        else
            ShowTopNav();

        hospitalButton.SetActive(!showRetry);
        retryButton.SetActive(showRetry);
        HideOnNoAdContent.Enable(showRetry, retryButton);
        retryScoreBoostButton.SetActive(showRetry);
        ShowNav(quickNavAppearance);

        HideOnNoAdContent.Enable(showRetry, retryScoreBoostButton);
        PopupWindowNotifierWithPopulate note = retryScoreBoostButton.GetComponentInChildren<PopupWindowNotifierWithPopulate>();
        // Both labels read the ad_score_multiplier config value, so a value of 2 reads "2x SCORE".
        if (note != null)
            note.info.message = string.Format("Would you like to watch an ad for a {0}x multiplier", Config.GetFloat("ad_score_multiplier"));
        Text tempText = retryScoreBoostButton.GetComponentInChildren<Text>();
        if (tempText != null)
            tempText.text = string.Format("{0}x SCORE", Config.GetFloat("ad_score_multiplier"));

        // The interstitial shows only when the config switch is on, Analytics allows one and an ad
        // is loaded.
        if (Config.GetBool("enable_interstitial_during_eor") && Analytics.CanWatchInterstitial())
        {
            if (Analytics.IsAdReady(Analytics.kAdInterstitial, true))
                Analytics.ShowInterstitialAd(Analytics.kAdInterstitial);
        }

        tallyCompleted = true;
    }

    public void ShowTopNav()
    {
        topNavAnimator.Play("On", 0, 0f);
    }

    /// <summary>
    /// Plays in the ad-watching, ticket-gifting, and restart buttons.
    /// </summary>
    private void ShowNav(bool quick = false)
    {
        // Quick mode starts the clip at its end (normalized time 1) at ten times speed, so the
        // buttons appear at once; the normal path plays from the start at speed 1, which also
        // restores the speed after a quick showing.
        navAnimator.Play("On", 0, quick ? 1 : 0);
        navAnimator.speed = quick ? 10 : 1;
    }

    //----------------------------------------------------------------------
    /// <summary>
    /// Shows a rewarded ad, then restarts the mini game with the score
    /// multiplier applied if the ad was watched.
    /// </summary>
    public void ScoreMultiplierPressed()
    {
        Analytics.ShowOfflineRewardedAd(Analytics.kAdVideo, true, Analytics.kRewardScoreMultiplier, 1, null,
            (string s, UpsightReward reward, bool timedOut) =>
            {
                // The flag is set only for an ad that did not time out while a mini game exists;
                // Restart and the switch to the game HUD happen either way, including after a
                // timeout.
                if (!timedOut && ManagersMaster.MinigameManager.CurrentMiniGame)
                {
                    ManagersMaster.MinigameManager.CurrentMiniGame.WatchAdScoreMultiplier = true;
                }

                Restart();
                ManagersMaster.UIMaster.PanelManager.SwitchToScreen(PanelID.EOR, PanelID.HUD_MiniGame);

            });
    }

    /// <summary> 
    /// Remove one life from the counter and update the fill amounts.
    /// </summary>
    public void AddDeath()
    {
        if (currentCharacterStats != null)
        {
            // Called from the life-loss animation: the character plays its EOR reaction, and the
            // label drops from Init's pre-death count to the actual LivesLeft.
            characterAnimator.SetTrigger("EOR");
            characterLivesText.text = currentCharacterStats.LivesLeft.ToString();
        }

        // With no lives left, the screen's own animator also moves to its injured state, separate
        // from the character's trigger.
        if (currentCharacterStats != null && !currentCharacterStats.HasLivesRemaining())
            animator.SetTrigger("BeanInjured");
    }

    public void AmbulaneDriverOff()
    {
        // The ambulance leaves only for a character with no lives while the mini game is still in
        // its EOR state.
        if(!currentCharacterStats.HasLivesRemaining() && ManagersMaster.MinigameManager.CurrentMiniGame.state == MiniGameStates.EOR)
        {
            ambulanceAnimator.SetTrigger("Takeoff");
            AudioController.Play("EOR_Ambulance_Out");
        }
    }

    /// <summary>
    /// After a short delay, points all of the shadows at the UI camera.
    /// </summary>
    private IEnumerator SetShadowFaceCameraAfterDelay(GameObject obj, float delay)
    {
        // Runs 0.1 seconds after OnEnable, counted in scaled game time by WaitForSeconds, before
        // the character copy's shadows are retargeted.
        yield return new WaitForSeconds(delay);

        // Passing true includes inactive children, so shadows on currently hidden parts of the
        // character are retargeted too.
        ShadowFaceCamera[] shadowFaceCamera = obj.GetComponentsInChildren<ShadowFaceCamera>(true);
        for (int i = 0; i < shadowFaceCamera.Length; ++i)
        {
            shadowFaceCamera[i].SetCameraToFace(CameraTypes.UI);
        }
    }

    public void SkipToNav()
    {
        if (tallyCompleted)
            return;

        // Completes with the quick nav so the buttons appear at once, then disables the skip
        // button until OnEnable re-enables it.
        LifeTallyComplete(true);
        skipButton.interactable = false;
    }
}
