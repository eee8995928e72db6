/*
 * Runs the chest-opening panel. InitUnlock builds the reward, adds it to the inventory at once,
 * spawns its 3D model, fills the reward UI, and can hide the map or jump straight to the result.
 * ProgressUnlock moves the state machine one step per call. ClaimReward then either plays Restart
 * to chain into the next unlock from the FPP manager, or plays Claim and restores the map.
 * RewardClaimed ends the sequence. The static Opening flag stays true from InitUnlock until
 * RewardClaimed.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class UI_Unlock : MonoBehaviour {
	/// <summary>
	/// ProgressUnlock moves Start to Opening to PostPreOpen to ShowingItemRarity to RewardReady.
	/// Leaving RewardReady needs ClaimReward, and Claiming then leads to RewardClaimed.
	/// </summary>
	public enum UnlockStates {
		Start,
		Opening,
		PostPreOpen,
		ShowingItemRarity,
		RewardReady,
		Claiming,
		RewardClaimed
	}

	[Header("Chest Hierarchy")]
    [SerializeField] GameObject preOpenHierarchy;
    /// <summary>
    /// There is one chest set per rarity, and SetRarity turns on exactly one set for the three
    /// known rarities.
    /// </summary>
    [SerializeField] GameObject[] commonChestHierarchy;
    [SerializeField] GameObject[] rareChestHierarchy;
    [SerializeField] GameObject[] epicChestHierarchy;
    [SerializeField] Animator panelAnim;
    [SerializeField] Animator unlockAnim;
    [SerializeField] GameObject progressUnlockButton;
    /// <summary>
    /// These effects are replayed by PlayChestOpenPFX for the current rarity only, and all of them
    /// are turned off in OnDisable.
    /// </summary>
    [SerializeField] GameObject[] commonOnOpenPFX;
	[SerializeField] GameObject[] rareOnOpenPFX;
	[SerializeField] GameObject[] epicOnOpenPFX;
	[SerializeField] GameObject onOpenPFX;
	
	[Header("Reward Hierarchy")]
	[SerializeField] GameObject postPreOpenHierarchy;
	[SerializeField] GameObject postOpenHierarchy;
	[SerializeField] Transform reward3DParent;
	[SerializeField] GameObject chest3DRoot;
	[SerializeField] GameObject commonRewardHierarchy;
	[SerializeField] GameObject rareRewardHierarchy;
	[SerializeField] GameObject epicRewardHierarchy;
	[SerializeField] Text txtRewardName;
    [SerializeField] GameObject duplicateHierarchy;
    [SerializeField] Text duplicateTokenAmountText;
    /// <summary>
    /// Set in SetRarity; it decides which effect set PlayChestOpenPFX and StopChestOpenPFX use.
    /// </summary>
    ChestSystem.ChestRarities currentChestRarity;
    ChestSystem.Reward reward;
	UnlockStates unlockState;
	GameObject itemInstance;

    [SerializeField] string reward3DLayerName;

	/// <summary>
	/// Filled by ClaimReward from the FPP manager; InitNextUnlock starts it whenever it is
	/// non-null.
	/// </summary>
	UnlockParams nextUnlock;
	/// <summary>
	/// Remembered so that EndClaim re-enables the map only when this unlock disabled it.
	/// </summary>
	bool disableMap;

	/// <summary>
	/// Static, so it is shared by every instance.
	/// </summary>
	public static bool Opening { get; private set;}
    
    /// <summary>
    /// A rarity outside the three cases leaves every chest set as it was.
    /// </summary>
    public void SetRarity( ChestSystem.ChestRarities _rarity )
    {
        currentChestRarity = _rarity;
        switch( _rarity )
        {
            case ChestSystem.ChestRarities.Common:
                {
                    for( int i = 0; i < commonChestHierarchy.Length; i++ )
                    {
                        commonChestHierarchy[i].SetActive( true );
                    }

                    for( int i = 0; i < rareChestHierarchy.Length; i++ )
                    {
                        rareChestHierarchy[i].SetActive( false );
                    }

                    for( int i = 0; i < epicChestHierarchy.Length; i++ )
                    {
                        epicChestHierarchy[i].SetActive( false );
                    }
                    break;
                }

            case ChestSystem.ChestRarities.Rare:
                {
                    for( int i = 0; i < commonChestHierarchy.Length; i++ )
                    {
                        commonChestHierarchy[i].SetActive( false );
                    }

                    for( int i = 0; i < rareChestHierarchy.Length; i++ )
                    {
                        rareChestHierarchy[i].SetActive( true );
                    }

                    for( int i = 0; i < epicChestHierarchy.Length; i++ )
                    {
                        epicChestHierarchy[i].SetActive( false );
                    }
                    break;
                }

            case ChestSystem.ChestRarities.Epic:
                {
                    for( int i = 0; i < commonChestHierarchy.Length; i++ )
                    {
                        commonChestHierarchy[i].SetActive( false );
                    }

                    for( int i = 0; i < rareChestHierarchy.Length; i++ )
                    {
                        rareChestHierarchy[i].SetActive( false );
                    }

                    for( int i = 0; i < epicChestHierarchy.Length; i++ )
                    {
                        epicChestHierarchy[i].SetActive( true );
                    }
                    break;
                }
        }
    }

	/// <summary>
	/// Returns to the pre-open layout, with the chest and open button shown and the post-open views
	/// hidden.
	/// </summary>
	void ResetVisibilities() {
		chest3DRoot.SetActive(true);
		preOpenHierarchy.SetActive(true);
		postOpenHierarchy.SetActive(false);
		postPreOpenHierarchy.SetActive(false);
		progressUnlockButton.SetActive(true);
		if( onOpenPFX )
        {
            onOpenPFX.SetActive(false);
        }
	}

	/// <summary>
	/// Turns off the effects for every rarity, not just the current one.
	/// </summary>
	void OnDisable() 
	{
		for( int i = 0; i < commonOnOpenPFX.Length; i++ )
        {
            commonOnOpenPFX[i].SetActive( false );
        }
		for( int i = 0; i < rareOnOpenPFX.Length; i++ )
        {
            rareOnOpenPFX[i].SetActive( false );
        }
		for( int i = 0; i < epicOnOpenPFX.Length; i++ )
        {
            epicOnOpenPFX[i].SetActive( false );
        }
    }

	public void InitNextUnlock() {
		if(nextUnlock != null)
		{
			InitUnlock(nextUnlock);
		}

		return;
	}

	/// <summary>
	/// A non-empty id gives a reward for that character or cosmetic. Otherwise the reward is built
	/// from the chest rarity alone.
	/// </summary>
	public void InitUnlock(UnlockParams _params) {
		if( !string.IsNullOrEmpty( _params.id ) )
		{
			InitUnlock( _params.giveCharacter, _params.id, _params.chestRarities, _params.skipOpening, _params.disableMap );
		}
		else
		{
			InitUnlock( new ChestSystem.Reward(_params.chestRarities), _params.chestRarities, _params.skipOpening, _params.disableMap );
		}
	}

    public void InitUnlock(ChestSystem.ChestRarities _rarity)
    {
        InitUnlock( new ChestSystem.Reward(_rarity), _rarity );
    }

	public void InitUnlock(bool _giveCharacter, string _id, ChestSystem.ChestRarities _rarity, bool _skipOpening = false, bool _disableMap = false) {
        InitUnlock( new ChestSystem.Reward(_giveCharacter, _id), _rarity, _skipOpening, _disableMap );
    }
    
    /// <summary>
    /// ResetVisibilities runs before SetRarity so that the rarity-specific sets are applied on top
    /// of the reset layout.
    /// </summary>
    void InitUnlock( ChestSystem.Reward _reward, ChestSystem.ChestRarities _rarity, bool _skipOpening = false, bool _disableMap = false )
    {
        ResetVisibilities();
        SetRarity(_rarity);

		reward = _reward;
		Opening = true;
		// The inventory change happens here, at the start, not when the reward is claimed.
		reward.AddToInventory();


		// Destroys any model left from a previous unlock, so only one is ever parented under
		// reward3DParent.
		if(itemInstance)
			Destroy(itemInstance);
		itemInstance = reward.Create3DReward(reward3DParent.transform);
		// Moves the model and all its children onto the configured layer.
		UnityUtil.SetLayerRecursive(itemInstance, reward3DLayerName);

		UpdateRewardUI();
		// SkipCheckOpening, called below, overrides this with ShowingItemRarity.
		unlockState = UnlockStates.Start;
		
		disableMap = _disableMap;
		if(disableMap)
			ManagersMaster.UIMaster.PanelManager.DisableScreen(PanelID.Map);

		AudioController.Play("UI_Loot_Start");

		// When skipping, the next ProgressUnlock goes straight to FinishedOpeningAnim.
		if(_skipOpening) 
            SkipCheckOpening();

		// The reward's own rarity is logged after conversion to a chest rarity, next to the
		// chest's rarity.
		Analytics.LogEvent( Analytics.kEvOpenLootbox, new Dictionary<string, object>()
		{
			{"chest_rarity", _rarity.ToString() },
			{"reward", _reward.id },
			{"reward.rarity", ChestSystem.Reward.ToChestRarity(reward.rarity).ToString()},
			{"reward.is_duplicate", _reward.isDuplicate},
			{"reward.is_character", _reward.isForCharacter},
		});
	}

	/// <summary>
	/// Reward rarities map onto the three visual tiers: Common shows the common set, Epic the rare
	/// set, and Legendary the epic set. Any other rarity leaves all three hidden.
	/// </summary>
	void UpdateRewardUI() {
		commonRewardHierarchy.SetActive(false);
		rareRewardHierarchy.SetActive(false);
		epicRewardHierarchy.SetActive(false);
		
		switch(reward.rarity) {
			case Rarity.Common: commonRewardHierarchy.SetActive(true); break;
			case Rarity.Epic: rareRewardHierarchy.SetActive(true); break;
			case Rarity.Legendary: epicRewardHierarchy.SetActive(true); break;
		}

		// Characters use their localised name. Cosmetics are translated from the key "cosmetic_"
		// plus the id.
		txtRewardName.text = reward.isForCharacter ? CharacterManager.GetCharacterParams(reward.id).LocalisedName : LocManager.Translate("cosmetic_"+reward.id, true);

        duplicateHierarchy.SetActive(reward.isDuplicate);
        if (reward.isDuplicate)
        {
            // The token count depends on both the reward rarity and whether it is a character.
            duplicateTokenAmountText.text = ChestSystem.DuplicateItemChestTokens.GetTokensForReward(reward.rarity, reward.isForCharacter).ToString();
        }
	}

	/// <summary>
	/// Shows the opened result directly. Both animators jump to OpenIdle at time 0 on layer 0, and
	/// the progress button is hidden.
	/// </summary>
	void SkipCheckOpening() {
		gameObject.SetActive(true);
		unlockState = UnlockStates.ShowingItemRarity;
		preOpenHierarchy.SetActive(false);
		postPreOpenHierarchy.SetActive(false);
		chest3DRoot.SetActive(false);
		postOpenHierarchy.SetActive(true);
		panelAnim.Play("OpenIdle", 0, 0f);
		unlockAnim.Play("OpenIdle", 0, 0f);
		progressUnlockButton.SetActive(false);
	}

	public void ProgressUnlock() {
		switch(unlockState) {
			case UnlockStates.Start: OpenCrate(); break;
			case UnlockStates.Opening: PostPreOpen(); break;
			case UnlockStates.PostPreOpen: DisplayItemRarity(); break;
			case UnlockStates.ShowingItemRarity: FinishedOpeningAnim(); break;
			case UnlockStates.RewardReady: break;
			case UnlockStates.Claiming: RewardClaimed(); break;
			case UnlockStates.RewardClaimed: break;
			// Every enum value has a case, so this only catches values outside the enum.
			default: throw new UnityException("Warning: Unhandled UnlockState "+unlockState);
		}
	}

	/// <summary>
	/// Plays Open from the start on both animators and hides the button, so further progress must
	/// come from the Progress calls rather than a press.
	/// </summary>
	public void OpenCrate() {
		unlockState = UnlockStates.Opening;
		panelAnim.Play("Open", 0, 0f);
		unlockAnim.Play("Open", 0, 0f);
		AudioController.Play("UI_Loot_Open");
		preOpenHierarchy.SetActive(false);
		
		progressUnlockButton.SetActive(false);
		if(onOpenPFX) 
		{
			// Turning the effect off and then on restarts it even if it was already active.
			onOpenPFX.SetActive(false);
			onOpenPFX.SetActive(true);
        }
    }

	void PostPreOpen() {
		unlockState = UnlockStates.PostPreOpen;		
		preOpenHierarchy.SetActive(false);
		postPreOpenHierarchy.SetActive(true);
	}

    public void PlayChestOpenPFX()
    {
        switch( currentChestRarity )
        {
            case ChestSystem.ChestRarities.Common:
                {
                    for( int i = 0; i < commonOnOpenPFX.Length; i++ )
                    {
                        // The off/on pair restarts each effect from its beginning.
                        commonOnOpenPFX[i].SetActive( false );
                        commonOnOpenPFX[i].SetActive( true );
                    }
                    break;
                }

            case ChestSystem.ChestRarities.Rare:
                {
                    for( int i = 0; i < rareOnOpenPFX.Length; i++ )
                    {
                        rareOnOpenPFX[i].SetActive( false );
                        rareOnOpenPFX[i].SetActive( true );
                    }
                    break;
                }

            case ChestSystem.ChestRarities.Epic:
                {
                    for( int i = 0; i < epicOnOpenPFX.Length; i++ )
                    {
                        epicOnOpenPFX[i].SetActive( false );
                        epicOnOpenPFX[i].SetActive( true );
                    }
                    break;
                }
        }
    }

    public void StopChestOpenPFX()
    {
        switch( currentChestRarity )
        {
            case ChestSystem.ChestRarities.Common:
                {
                    for( int i = 0; i < commonOnOpenPFX.Length; i++ )
                    {
                        commonOnOpenPFX[i].SetActive( false );
                    }
                    break;
                }

            case ChestSystem.ChestRarities.Rare:
                {
                    for( int i = 0; i < rareOnOpenPFX.Length; i++ )
                    {
                        rareOnOpenPFX[i].SetActive( false );
                    }
                    break;
                }

            case ChestSystem.ChestRarities.Epic:
                {
                    for( int i = 0; i < epicOnOpenPFX.Length; i++ )
                    {
                        epicOnOpenPFX[i].SetActive( false );
                    }
                    break;
                }
        }
    }

    /// <summary>
    /// Swaps the chest and post-pre-open views for the reward result view.
    /// </summary>
    public void DisplayItemRarity() {
		unlockState = UnlockStates.ShowingItemRarity;
		postPreOpenHierarchy.SetActive(false);
		chest3DRoot.SetActive(false);
		postOpenHierarchy.SetActive(true);
	}

	public void FinishedOpeningAnim() {
		unlockState = UnlockStates.RewardReady;
	}

	/// <summary>
	/// If FPP is purchased and another unlock is queued, Restart plays and the method returns
	/// early. EndClaim is skipped, so the map stays hidden and Opening stays true for the chained
	/// unlock.
	/// </summary>
	public void ClaimReward() {
		unlockState = UnlockStates.Claiming;
		if(IAPManager.Instance.HasPurchasedFPP())
		{
			nextUnlock = ManagersMaster.FPPManager.GetNextUnlockParams();
			// Saves right after fetching the next unlock parameters.
			SaveHandler.Flush(true);
			
			if(nextUnlock != null)
			{
				panelAnim.Play("Restart", 0, 0f);
				unlockAnim.Play("Restart", 0, 0f);

				return;
			}
		}

		EndClaim();
	}
	void EndClaim() {
		panelAnim.Play("Claim", 0, 0f);
		unlockAnim.Play("Claim", 0, 0f);
		AudioController.Play("UI_Loot_Start");
		if(disableMap)
			ManagersMaster.UIMaster.PanelManager.EnableScreen(PanelID.Map);
	}

	/// <summary>
	/// This is the only place that sets Opening back to false.
	/// </summary>
	public void RewardClaimed() {
		unlockState = UnlockStates.RewardClaimed;
		Opening = false;
	}
}
