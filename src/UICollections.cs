/*
 * Runs the character collection screen. It shows a scrolling row of spawned 3D characters with a
 * details panel, and an equip view where the current character can be spun by dragging and its
 * cosmetics previewed and equipped. LoadCharacters fills the containers with unlocked characters
 * first, then locked ones, and records the same order in sortedCharacterParams so the base class's
 * current index maps back to a character. SetDisplayInfo refreshes the text, counts, ribbon and
 * cosmetic slots for that character, then SelectItem applies its equipped costume. Init must have
 * created the cosmetic slots before OnEnable reaches SetDisplayInfo, since both SetDisplayInfo and
 * SelectItem walk that array.
 */
using System;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

public class UICollections : UICharacterScroll
{
    // -- Public/Inspector Variables -- //
    [Space(5f)]
    [Header("Collections Specific Values")]
    [SerializeField] private Transform cosmeticItemsContainer;
    /// <summary>
    /// Fetched lazily from cosmeticItemsContainer in Init or Update; its anchoredPosition is set to
    /// zero on enable, and every frame while the FTUE panel is open.
    /// </summary>
    private RectTransform cosmeticItemsContainerRect;
    /// <summary>
    /// Number of slots SpawnCosmeticItems creates once; InitializeCosmeticItems stops at the array
    /// length, so with 7 slots and 9 costumes the 8th and 9th costumes get no slot.
    /// </summary>
    [SerializeField] private int initialCosmeticItemSpawnCount = 7;
    [SerializeField] private GameObject cosmeticItemPrefab;
    [SerializeField] private GameObject clearCostumeHighlight;
    /// <summary>
    /// Indexed by the integer value of the character's rarity; only the entry at that index is
    /// shown, and none is shown if the value is outside the array.
    /// </summary>
    [SerializeField] private GameObject[] rarityRibbons;
    [SerializeField] private Image perkIcn;
    [SerializeField] private GameObject characterShadowPrefab;

    [Header("Hierarchies")]
    [SerializeField] private GameObject collectionsHierarchy;
    [SerializeField] private GameObject equipHierarchy;
    [SerializeField] private Animator livesPopupAnimator;
    [SerializeField] private GameObject livesPopup;
    /// <summary>
    /// Shown while the selected character's cosmeticCountTracker and cosmeticCount differ;
    /// EquipSelected hides it once it copies one into the other.
    /// </summary>
    [SerializeField] private GameObject equipBtnNewNotification;
    [SerializeField] private GameObject lockedCosmeticBtn;
    [SerializeField] private GameObject equipBtnContainer;

    [Header("Buttons")]
    [SerializeField] private Button collectionBtn;
    [SerializeField] private Button equipBtn;

    [Header("Text")]
    [SerializeField] private Text[] beanNames;
    [SerializeField] private Text beanPerk;
    [SerializeField] private Text beanPerkDescription;
    [SerializeField] private Text beanDescription;
    [SerializeField] private Text beanBlurb;
    [SerializeField] private Text characterLivesCounter;
    [SerializeField] private Text ownedCosmeticCount;
    [SerializeField] private Text totalCosmeticCount;
    [SerializeField] private Text cosmeticTitle;
    [SerializeField] private Text cosmeticDescription;
    [SerializeField] private GameObject detailsPanel;

    [SerializeField] private GameObject footerNote;

    // -- Private Variables -- //
    // State
    private TouchState currentTouchState;
    /// <summary>
    /// Update only spins the character while this is Equip.
    /// </summary>
    private State currentState;

    // Gameplay
    private UICollectionsItem[] cosmeticItems;
    /// <summary>
    /// Kept in the same order as the spawned containers, so sortedCharacterParams[current] is the
    /// character in the current container.
    /// </summary>
    List<CharacterParams> sortedCharacterParams = new List<CharacterParams>();
    /// <summary>
    /// Scaled each frame by the x part of a normalized swipe, so one frame turns the character by
    /// at most 10 degrees about Y; a swipe straight right gives x = 1 and a -10 degree turn.
    /// </summary>
    private Vector3 characterRotEuler = new Vector3(0, -10, 0);
    private CharacterParams selectedCharacterParams;
    private CharacterStats selectedCharacterStats;

    // Swipe Variables
    private Vector2 lastMousePos = UnityUtil.V3Zero;
    private Vector2 currentMousePos = UnityUtil.V3Zero;
    private Vector2 deltaSwipe = UnityUtil.V2Zero;

    // Cosmetic Popup
    private string lastSelectedCosmeticId = string.Empty;

    // -- UICollections Methods -- //
    public override int DisplayCount
    {
        // One scroll slot per entry in the character database.
        get
        {
            return CharacterManager.CharacterDataBaseIterator.Length;
        }
    }

    /// <summary>
    /// Creates the cosmetic slots and caches the container's RectTransform.
    /// </summary>
    public void Init()
    {
        SpawnCosmeticItems();
        if (cosmeticItemsContainerRect == null)
        {
            cosmeticItemsContainerRect = cosmeticItemsContainer.GetComponent<RectTransform>();
        }
    }

    /// <summary>
    /// Hides the footer note, calls CreateObjects(0), then switches to the collections view, which
    /// resets the current character's rotation and refreshes the display; the cosmetic list goes
    /// back to a zero anchored position.
    /// </summary>
    void OnEnable()
    {
        footerNote.gameObject.SetActive(false);
        CreateObjects(0);
        CollectionSelected();

        if (cosmeticItemsContainerRect)
        {
            cosmeticItemsContainerRect.anchoredPosition = Vector3.zero;
        }
    }

    /// <summary>
    /// dataIndex keeps counting across both lists, so 3 unlocked and 2 locked characters fill
    /// containers 0 to 4, with the locked ones at 3 and 4. The list is cleared first so that
    /// repeated loads do not append a second copy.
    /// </summary>
    protected override void LoadCharacters()
    {
        int dataIndex = 0;
        List<CharacterParams> unlockedCharacters = CharacterManager.GetUnlockedCharacterParams();
        List<CharacterParams> lockedCharacters = CharacterManager.GetLockedCharacterParams();
        sortedCharacterParams.Clear();

        for (int i = 0; i < unlockedCharacters.Count; i++)
        {
            LoadCharacter(unlockedCharacters[i], dataIndex);
            sortedCharacterParams.Add(unlockedCharacters[i]);
            dataIndex++;
        }

        for (int i = 0; i < lockedCharacters.Count; i++)
        {
            LoadCharacter(lockedCharacters[i], dataIndex);
            sortedCharacterParams.Add(lockedCharacters[i]);
            dataIndex++;
        }
    }

    /// <summary>
    /// Spawns the character into container index, shows its equipped costume when stats exist,
    /// turns it black when locked, and stores whatever GetComponent returned at the same index for
    /// later costume changes.
    /// </summary>
    public void LoadCharacter(CharacterParams characterParams, int index)
    {
        GameObject character = SpawnCharacterFromID(characterParams.id, index);
        CharacterLocators characterLocator = character.GetComponent<CharacterLocators>();

        if (characterLocator)
        {
            characterLocator.Init();
            CharacterStats characterStats = CharacterManager.GetCharacterStats(characterParams.id);

            if (characterStats != null)
            {
                characterLocator.EnableCosmetic(characterStats.currentCostumeID);
            }
        }
        else
        {
            Debug.LogError("Character with name " + character.name + " does not contain a CharacterLocators component");
        }

        // Make the character black if it is locked
        if (!CharacterManager.IsCharacterUnlocked(characterParams.id))
        {
            SetCharacterLockedAppearance(character);
        }

        characterLocators[index] = characterLocator;
    }

    /// <summary>
    /// GetComponentsInChildren skips inactive objects by default, so only active body and shadow
    /// handlers are set to locked.
    /// </summary>
    private void SetCharacterLockedAppearance(GameObject character)
    {
        CharacterMapBodyHandler[] bodies = character.GetComponentsInChildren<CharacterMapBodyHandler>();
        for (int i = 0; i < bodies.Length; i++)
        {
            bodies[i].SetLocked();
        }

        CharacterMapShadowHandler[] shadows = character.GetComponentsInChildren<CharacterMapShadowHandler>();
        for (int i = 0; i < shadows.Length; i++)
        {
            shadows[i].SetLocked();
        }
    }
	
    // 
    //      Selecting and Display functions
    //
    private void ToggleHierarchies(Hierarchies _hierarchiesToEnable) {
        // Flag tests: each hierarchy is active only when its bit is set, and then the button for
        // the open view is made non-interactable.
        collectionsHierarchy.SetActive((_hierarchiesToEnable & Hierarchies.Collections) != 0);
        equipHierarchy.SetActive((_hierarchiesToEnable & Hierarchies.Equip) != 0);

        collectionBtn.interactable = !collectionsHierarchy.activeSelf;
        equipBtn.interactable = !equipHierarchy.activeSelf;
    }
	
    /// <summary>
    /// Looks the character up by current, after the base call, rather than by _i.
    /// </summary>
    protected override void SetDisplayInfo(int _i)
    {
        base.SetDisplayInfo(_i);

        AudioController.Play("UI_Tick");

        selectedCharacterParams = sortedCharacterParams[current];
        selectedCharacterStats = CharacterManager.GetCharacterStats(selectedCharacterParams.id);

        if (equipBtnContainer != null)
        {
            // The equip button exists only for unlocked characters.
            equipBtnContainer.SetActive(CharacterManager.IsCharacterUnlocked(selectedCharacterParams.id));
        }
	
        // Text
        for (int i = 0; i < beanNames.Length; i++)
        {
            beanNames[i].text = selectedCharacterParams.LocalisedName;
        }
        beanPerk.text = selectedCharacterParams.LocalisedPerk;
        beanPerkDescription.text = selectedCharacterParams.LocalisedPerkDescription;
        beanBlurb.text = selectedCharacterParams.LocalisedBlurb;
        beanDescription.text = selectedCharacterParams.LocalisedDescription;
        perkIcn.sprite = ManagersMaster.UIMaster.GetSprite(selectedCharacterParams.perkSpriteName);
        // Shows the allowed deaths from the character params, not a count kept per player.
        characterLivesCounter.text = selectedCharacterParams.NumberOfAllowedDeaths.ToString();

        ownedCosmeticCount.text = GetOwnedCosmeticCount().ToString();
        totalCosmeticCount.text = GetTotalCosmeticCount().ToString();

        // Enable proper ribbon
        for (int i = 0; i < rarityRibbons.Length; i++)
        {
            // Example: a rarity value of 2 activates ribbon 2 and deactivates every other ribbon.
            rarityRibbons[i].SetActive(i == (int)selectedCharacterParams.rarity);
        }

        //
        //      Equip
        //
	
        // Populate Cosmetics
        InitializeCosmeticItems();
        if (selectedCharacterStats != null)
        {
            equipBtnNewNotification.SetActive(selectedCharacterStats.cosmeticCountTracker != selectedCharacterStats.cosmeticCount);
            SelectItem(selectedCharacterStats.currentCostumeID);
        }
        else
        {
            // Without stats an empty id is passed, which SelectItem treats as the default costume
            // and uses to show the unlock footer.
            SelectItem(string.Empty);
        }
    }
	
    //
    //      Navigating UI
    //
    public void EquipSelected()
    {
        // Disabling the scroll rect stops swipes from changing character, so drags in this state
        // only rotate the current one. Opening this view also copies cosmeticCountTracker into
        // cosmeticCount, which hides the new notification.
        ToggleHierarchies(Hierarchies.Equip);
        DisableAllCharacters(false);
        scrollSnap.rect.enabled = false;
        currentState = State.Equip;
        if (selectedCharacterStats != null && selectedCharacterStats.cosmeticCountTracker != selectedCharacterStats.cosmeticCount)
        {
            selectedCharacterStats.cosmeticCount = selectedCharacterStats.cosmeticCountTracker;
            equipBtnNewNotification.SetActive(false);
        }
    }
	
    /// <summary>
    /// Returns the dragged character to identity rotation, then SetDisplayInfo(current) reapplies
    /// the text and the costume.
    /// </summary>
    public void CollectionSelected()
    {
        ToggleHierarchies(Hierarchies.Collections);
        EnableAllCharacters();
        currentState = State.Collections;
        scrollSnap.rect.enabled = true;
        ResetCurrentCharacter();
        SetDisplayInfo(current);
    }
	
    //
    //      Spawning
    //	
	
    public void SpawnCosmeticItems()
    {
        // Populate with enough Cosmetic Items 
        List<UICollectionsItem> tempItems = new List<UICollectionsItem>();
        for (int i = 0; i < initialCosmeticItemSpawnCount; i++)
        {
            // Passing false keeps the prefab's local transform under the container rather than its
            // world position.
            GameObject cosmeticGO = UnityEngine.Object.Instantiate(cosmeticItemPrefab, cosmeticItemsContainer, false);
            tempItems.Add(cosmeticGO.GetComponent<UICollectionsItem>());
        }

        cosmeticItems = tempItems.ToArray();
    }


    void Update()
    {
        switch (currentState)
        {
            case State.Equip:
                RotatePlayer();
                break;
        }

        // While the FTUE panel is open, the list is pinned at a zero anchored position every
        // frame, so any scrolling is undone.
        if (ManagersMaster.UIMaster.PanelManager.IsScreenEnabled(PanelID.FTUE))
        {
            if (cosmeticItemsContainerRect == null)
            {
                cosmeticItemsContainerRect = cosmeticItemsContainer.GetComponent<RectTransform>();
            }

            if (cosmeticItemsContainerRect)
            {
                cosmeticItemsContainerRect.anchoredPosition = Vector3.zero;
            }
        }
    }

    /// <summary>
    /// Acts only in Drag, which StartRotationTouch enters; releasing the mouse returns to
    /// WaitingForInput.
    /// </summary>
    private void RotatePlayer()
    {
        switch (currentTouchState)
        {
            case TouchState.Drag:
                if (InputUtil.MouseDrag())
                {
                    currentMousePos = InputUtil.MousePosition();
                    // Normalizing discards speed: a delta of (30, 40) becomes (0.6, 0.8) and turns
                    // the character 6 degrees, and a frame with no movement gives a zero vector
                    // and no turn.
                    deltaSwipe = (currentMousePos - lastMousePos).normalized;
                    lastMousePos = currentMousePos;
                    containers[current].artContainer.Rotate(deltaSwipe.x * characterRotEuler);
                    // The shadow is parented under the art container in SpawnCharacterFromID, so
                    // its world rotation is reset after each turn to keep it from spinning with
                    // the character.
                    containers[current].shadow.rotation = UnityUtil.QIdentity;
                }
                else if (InputUtil.MouseReleased())
                {
                    currentTouchState = TouchState.WaitingForInput;
                }
                break;
        }
    }
	
    public void StartRotationTouch()
    {
        // Ignored while a drag is already running, so lastMousePos is only captured when a drag
        // starts.
        if (currentTouchState == TouchState.WaitingForInput)
        {
            lastMousePos = InputUtil.MousePosition();
            currentTouchState = TouchState.Drag;
        }
    }
	
    private void ResetCurrentCharacter()
    {
        Transform tempCharacter = containers[current].artContainer;
        Quaternion identity = UnityUtil.QIdentity;
        containers[current].shadow.localRotation = identity;
        tempCharacter.rotation = identity;
    }
	
    /// <summary>
    /// Example with 7 slots and 4 costumes: slots 0 to 3 are initialized with costumes 0 to 3, and
    /// slots 4 to 6 are hidden.
    /// </summary>
    private void InitializeCosmeticItems()
    {
        List<CosmeticSystem.CosmeticItemParams> costumeParams = CosmeticSystem.GetAllItemsOfCharacter(selectedCharacterParams.id);
        int costumeCount = costumeParams.Count;

        // Iterate through all the costumes in game
        for (int i = 0; i < cosmeticItems.Length; i++)
        {
            // Set state with a safety check
            bool stateActive = i < costumeCount;
            cosmeticItems[i].gameObject.SetActive(stateActive);

            // Initialize it
            if (stateActive)
            {
                cosmeticItems[i].Init(costumeParams[i].id, selectedCharacterParams.id);
            }
        }
    }
	
    // 
    //      Shared Character Functions
    //

    public void SelectItem(string _cosmeticID)
    {
        // Check if the cosmetic is unlocked or is the default
        bool cosmeticUnlocked = string.IsNullOrEmpty(_cosmeticID) || CosmeticSystem.IsCosmeticUnlocked(_cosmeticID);
        // Empty or null ids count as the default costume. The params may be null, and
        // SetCosmeticText shows its default text in that case. Locked cosmetics are still
        // previewed on the model, but they are never stored.
        CosmeticSystem.CosmeticItemParams cosmeticItemParams = CosmeticSystem.GetCosmeticItemParams(_cosmeticID);

        // Show the locked cosmetic message if appropriate
        lockedCosmeticBtn.SetActive(!cosmeticUnlocked);

        // Character is owned, warn before replacing an extra lives cosmetic and track cosmeticID to replace if the popup is confirmed
        if (selectedCharacterStats != null)
        {
            footerNote.gameObject.SetActive(false);
            // Warns only when the equipped costume has the ExtraLives perk and a different id is
            // chosen. The early return leaves currentCostumeID, the preview and the highlights
            // unchanged until LivesPopupConfirm.
            if (cosmeticUnlocked && !string.IsNullOrEmpty(selectedCharacterStats.currentCostumeID))
            {
                PerkTypes? cosmeticPerkType = CosmeticSystem.GetCosmeticItemParams(selectedCharacterStats.currentCostumeID).perkType;
                if (cosmeticPerkType.HasValue && cosmeticPerkType.Value == PerkTypes.ExtraLives && _cosmeticID != selectedCharacterStats.currentCostumeID)
                {
                    livesPopup.SetActive(true);
                    livesPopupAnimator.SetTrigger("In");
                    lastSelectedCosmeticId = _cosmeticID;
                    return;
                }
            }

            // If the cosmetic is unlocked and there's nothing to warn the player about, set it
            if (cosmeticUnlocked)
            {
                selectedCharacterStats.currentCostumeID = _cosmeticID;
            }
        }
        else
        {
            // Characters without stats can preview cosmetics but get the unlock footer instead of
            // equipping.
            footerNote.gameObject.SetActive(true);
            Text footerText = footerNote.GetComponentInChildren<Text>();
            if (footerText != null)
            {
                footerText.text = "UNLOCK CHARACTER TO EQUIP";
            }
        }

        // Update the appearance and the other stuff
        characterLocators[current].EnableCosmetic(_cosmeticID);
        SetCosmeticText(cosmeticItemParams);

        // Hidden slots are skipped because they were not initialized for this character.
        for (int i = 0; i < cosmeticItems.Length; i++)
        {
            if (cosmeticItems[i].gameObject.activeSelf)
            {
                cosmeticItems[i].ToggleHighlight(_cosmeticID);
            }
        }

        // Items that are set as null are the default item, and when selected the highlight should be enabled
        clearCostumeHighlight.SetActive(string.IsNullOrEmpty(_cosmeticID));
    }

    /// <summary>
    /// Null params mean the default costume. The details panel is hidden when the shown description
    /// equals locTitle followed by "_description"; for example, a locTitle of "hat" with the text
    /// "hat_description" hides it.
    /// </summary>
    private void SetCosmeticText(CosmeticSystem.CosmeticItemParams _params)
    {
        cosmeticTitle.text = (_params == null ? "Default" : _params.LocalisedTitle);
        cosmeticDescription.text = (_params == null ? "TAP ON AN ITEM TO PREVIEW" : _params.LocalisedDescription);

        if (_params != null) {
            detailsPanel.SetActive(!(cosmeticDescription.text.CompareTo(_params.locTitle + "_description") == 0));
        } else {
            detailsPanel.SetActive(true);
        }
    }

    // Lives Popup
    public void LivesPopupConfirm()
    {
        // Repeats SelectItem's equip steps for lastSelectedCosmeticId without the perk check, then
        // calls HospitaliseIfDead. selectedCharacterStats is used without a null test; the popup
        // is only opened from SelectItem's branch where it is non-null.
        bool cosmeticUnlocked = CosmeticSystem.IsCosmeticUnlocked(lastSelectedCosmeticId) || string.IsNullOrEmpty(lastSelectedCosmeticId);

        characterLocators[current].EnableCosmetic(lastSelectedCosmeticId);
        if (cosmeticUnlocked)
        {
            selectedCharacterStats.currentCostumeID = lastSelectedCosmeticId;
        }

        for (int i = 0; i < cosmeticItems.Length; i++)
        {
            if (cosmeticItems[i].gameObject.activeSelf)
            {
                cosmeticItems[i].ToggleHighlight(lastSelectedCosmeticId);
            }
        }

        // Items that are set as null are the default item, and when selected the highlight should be enabled
        clearCostumeHighlight.SetActive(string.IsNullOrEmpty(lastSelectedCosmeticId));

        // Send character to hospital if they should be dead
        selectedCharacterStats.HospitaliseIfDead();

        // Update text
        CosmeticSystem.CosmeticItemParams cosmeticItemParams = CosmeticSystem.GetCosmeticItemParams(lastSelectedCosmeticId);
        SetCosmeticText(cosmeticItemParams);
    }

    public void LivesPopupCancel()
    {
        // Do nothing
    }
	
    //
    //      Cosmetic Stat Shit
    //
    private int GetTotalCosmeticCount()
    {
        // Counts every cosmetic listed for the selected character, owned or not.
        List<CosmeticSystem.CosmeticItemParams> cosmeticParams = CosmeticSystem.GetAllItemsOfCharacter(selectedCharacterParams.id);
        int characterCosmeticCount = cosmeticParams.Count;

        return characterCosmeticCount;
    }

    private int GetOwnedCosmeticCount()
    {
        // Example: 5 cosmetics for the character with 2 unlocked returns 2.
        List<CosmeticSystem.CosmeticItemParams> cosmeticParams = CosmeticSystem.GetAllItemsOfCharacter(selectedCharacterParams.id);
        int characterCosmeticCount = cosmeticParams.Count;
        int collectedCosmetics = 0;

        for (int i = 0; i < characterCosmeticCount; i++)
        {
            if (CosmeticSystem.IsCosmeticUnlocked(cosmeticParams[i].id))
            {
                collectedCosmetics++;
            }
        }

        return collectedCosmetics;
    }

    //
    //      Overriden if we want to have custom shadow model
    //
    public override GameObject SpawnCharacterFromID(string _id, int _containerIndex)
    {
        // The shadow is created under the art container before the base spawns the character. It
        // is scaled by the inherited scale and stored on the container so the rotation code can
        // reset it.
        GameObject shadow = Instantiate(characterShadowPrefab, containers[_containerIndex].artContainer);
        shadow.transform.localScale = UnityUtil.V3One * scale;
        shadow.transform.localPosition = UnityUtil.V3Zero;
        containers[_containerIndex].shadow = shadow.transform;

        return base.SpawnCharacterFromID(_id, _containerIndex);
    }

    /// <summary>
    /// Values are combined with | and tested with &amp; in ToggleHierarchies.
    /// </summary>
    [Flags]
    private enum Hierarchies
    {
        None = 1 << 0,
        Collections = 1 << 1,
        Equip = 1 << 2
    }

    private enum State
    {
        Collections = 0,
        Equip
    }

    private enum TouchState
    {
        WaitingForInput = 0,
        Drag
    }
}
