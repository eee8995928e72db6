// The character part of the scene: the chest buttons of the store's gifts, the unlock screen, the collection screen,
// the free character screen, the achievement header, the hospital and the character choice.
using System;
using System.Linq;
using StandIn;
using UnityEngine;
using UnityEngine.UI;

public static partial class Scene
{
    /// <summary>The characters that rewarded ads give, each at its running total of ads watched.</summary>
    static readonly (string id, int ads)[] freeCharacters = { ("Dimwit", 2), ("Goof", 3), ("Blunder", 5) };

    static partial void BuildCharacterPart(UIMaster _ui, WorldSpaceMaster _world)
    {
        Transform canvas = _ui.canvasRectTransform;
        Transform map = canvas.Find(PanelID.Map.ToString());
        PanelManager panels = _ui.GetComponentInChildren<PanelManager>(true);
        BuildChestButtons(canvas.Find(PanelID.Store.ToString()).GetComponent<UIStore>());
        BuildUnlock(canvas.Find(PanelID.Unlock.ToString()).GetComponent<UI_Unlock>());
        BuildCollections(map, map.GetComponentInChildren<UICollections>(true));
        BuildFreeCharacter(map, canvas.Find(PanelID.FreeCharacters.ToString()).GetComponent<UIFreeCharacter>(), panels);
        BuildAchievementHeader(canvas.Find(PanelID.AchiUnlocked.ToString()).GetComponent<UIAchievementUnlocked>());
        BuildHospital(canvas.Find(PanelID.Hospital.ToString()).GetComponent<UIHospital>(), panels);
        BuildCharacterSelect(map, map.GetComponentInChildren<UICharacterSelect>(true));
        Set(_ui, "sprites", Rows("Design/CSV/Characters/CharacterParams").Select(r => r[6]).Concat(Rows("Design/CSV/CosmeticItems").Select(r => r[8])).Distinct().Select(Icon).ToArray());
    }

    /// <summary>A perk or cosmetic icon, which the screens look up by name.</summary>
    static Sprite Icon(string _name)
    {
        Sprite icon = Sprite.Create(null, new Rect(), Vector2.zero);
        icon.name = _name;
        return icon;
    }

    /// <summary>Store/Gifts: a button a chest rarity ({rarity}Chest) with its price and its Buy or NotEnough state.</summary>
    static void BuildChestButtons(UIStore _store)
    {
        GameObject gifts = Node(_store.transform, "Gifts", _ui: true);
        foreach (ChestSystem.ChestRarities rarity in Enum.GetValues(typeof(ChestSystem.ChestRarities)))
        {
            Button button = UIButton(gifts.transform, rarity + "Chest");
            PurchaseChestButton chest = button.gameObject.AddComponent<PurchaseChestButton>();
            Set(chest, "defaultVariablesCostVariable", rarity + "ChestCost");
            Set(chest, "chestRarity", rarity);
            Set(chest, "costText", Child<Text>(button.transform, "Cost"));
            Set(chest, "hasEnoughCurrencyGroup", Node(button.transform, "Buy", _ui: true));
            Set(chest, "notEnoughCurrencyGroup", Node(button.transform, "NotEnough", _ui: true));
            button.onClick.AddListener(chest.Purchase);
        }
    }

    /// <summary>
    /// The unlock screen (Unlock): Open starts the chest and its clip steps it to the reward; Claim hands the reward
    /// over and its clip ends the claim, or Restart shows the next queued unlock; Close leaves the screen.
    /// </summary>
    static void BuildUnlock(UI_Unlock _unlock)
    {
        Transform panel = _unlock.transform;
        Animator animator = _unlock.gameObject.AddComponent<Animator>();
        Set(_unlock, "panelAnim", animator);
        EngineHost.AddAnimationEvent(animator, "Open", "PlayChestOpenPFX", "ProgressUnlock", "ProgressUnlock", "ProgressUnlock");
        EngineHost.AddAnimationEvent(animator, "OpenIdle", "ProgressUnlock");
        EngineHost.AddAnimationEvent(animator, "Claim", "StopChestOpenPFX", "ProgressUnlock");
        EngineHost.AddAnimationEvent(animator, "Restart", "InitNextUnlock");

        GameObject chest = Node(panel, "Chest", _ui: true);
        Set(_unlock, "chest3DRoot", chest);
        Set(_unlock, "commonChestHierarchy", new[] { Node(chest.transform, "Common", _ui: true) });
        Set(_unlock, "rareChestHierarchy", new[] { Node(chest.transform, "Rare", _ui: true) });
        Set(_unlock, "epicChestHierarchy", new[] { Node(chest.transform, "Epic", _ui: true) });
        Set(_unlock, "progressUnlockButton", UIButton(panel, "Open", _unlock.ProgressUnlock).gameObject);

        GameObject reward = Node(panel, "Reward", _active: false, _ui: true);
        Set(_unlock, "postOpenHierarchy", reward);
        Set(_unlock, "txtRewardName", Child<Text>(reward.transform, "Name"));
        Set(_unlock, "commonRewardHierarchy", Node(reward.transform, "Common", _active: false, _ui: true));
        Set(_unlock, "rareRewardHierarchy", Node(reward.transform, "Epic", _active: false, _ui: true));
        Set(_unlock, "epicRewardHierarchy", Node(reward.transform, "Legendary", _active: false, _ui: true));
        GameObject duplicate = Node(reward.transform, "Duplicate", _active: false, _ui: true);
        Set(_unlock, "duplicateHierarchy", duplicate);
        Set(_unlock, "duplicateTokenAmountText", Child<Text>(duplicate.transform, "Tokens"));
        UIButton(reward.transform, "Claim", _unlock.ClaimReward);
        Set(_unlock, "reward3DLayerName", "UI");
        UIButton(panel, "Close", () => _unlock.gameObject.SetActive(false));
    }

    /// <summary>
    /// The collection screen (Map/UICollections, opened by Map/Collections): the carousel of every character, dragged
    /// across the middle of the screen; EquipTab shows the cosmetic tiles (Equip/Items, Equip/Default) and CollectionTab
    /// goes back; LivesPopup asks before a costume with extra lives is taken off.
    /// </summary>
    static void BuildCollections(Transform _map, UICollections _collections)
    {
        Transform screen = _collections.transform;
        UIButton(_map, "Collections", () => screen.gameObject.SetActive(true));
        UIButton(screen, "Close", () => screen.gameObject.SetActive(false));

        ScrollRect scroll = Child<ScrollRect>(screen, "Scroll");
        scroll.gameObject.AddComponent<RectTransform>().sizeDelta = new Vector2(Screen.width, 800f);
        HorizontalLayoutGroup row = Child<HorizontalLayoutGroup>(scroll.transform, "Characters");
        scroll.content = row.gameObject.AddComponent<RectTransform>();
        _collections.scrollSnap = scroll.gameObject.AddComponent<ScrollSnap>();
        _collections.scrollSnap.rect = scroll;
        _collections.characterContainer = row;
        _collections.characterContainerRectTransform = scroll.content;
        _collections.characterScrollPrefab = CharacterScrollPrefab();
        Set(_collections, "characterShadowPrefab", EngineHost.NewPrefab("CollectionsShadow"));
        UIButton(screen, "Rotate", _collections.StartRotationTouch);

        Set(_collections, "collectionsHierarchy", Node(screen, "Collections", _ui: true));
        Set(_collections, "beanNames", new[] { Child<Text>(screen, "Name") });
        Set(_collections, "collectionBtn", UIButton(screen, "CollectionTab", _collections.CollectionSelected));
        GameObject equipButton = Node(screen, "EquipButton", _ui: true);
        Set(_collections, "equipBtnContainer", equipButton);
        Button equipTab = UIButton(equipButton.transform, "EquipTab", _collections.EquipSelected);
        Set(_collections, "equipBtn", equipTab);
        Set(_collections, "equipBtnNewNotification", Node(equipTab.transform, "New", _ui: true));
        GameObject footer = Node(screen, "Footer", _active: false, _ui: true);
        Child<Text>(footer.transform, "Text");
        Set(_collections, "footerNote", footer);

        GameObject equip = Node(screen, "Equip", _active: false, _ui: true);
        Set(_collections, "equipHierarchy", equip);
        Set(_collections, "cosmeticItemsContainer", Node(equip.transform, "Items", _ui: true).transform);
        Set(_collections, "cosmeticItemPrefab", CosmeticItemPrefab());
        Button clear = UIButton(equip.transform, "Default", () => _collections.SelectItem(string.Empty));
        Set(_collections, "clearCostumeHighlight", Node(clear.transform, "Highlight", _ui: true));
        Set(_collections, "lockedCosmeticBtn", Node(equip.transform, "Locked", _ui: true));

        GameObject lives = Node(screen, "LivesPopup", _active: false, _ui: true);
        Set(_collections, "livesPopup", lives);
        Set(_collections, "livesPopupAnimator", lives.AddComponent<Animator>());
        UIButton(lives.transform, "Confirm", _collections.LivesPopupConfirm, () => lives.SetActive(false));
        UIButton(lives.transform, "Cancel", _collections.LivesPopupCancel, () => lives.SetActive(false));
    }

    /// <summary>A cosmetic tile: the button selects it; the id, the locked, new and highlight marks.</summary>
    static GameObject CosmeticItemPrefab()
    {
        GameObject prefab = EngineHost.NewPrefab("CosmeticItem");
        UICollectionsItem item = prefab.AddComponent<UICollectionsItem>();
        Button button = prefab.AddComponent<Button>();
        button.onClick.AddListener(item.OnSelect);
        Set(item, "unlockedButton", button);
        Fill.All(prefab);
        return prefab;
    }

    /// <summary>
    /// The free character screen (FreeCharacters, opened by Map/FreeCharacter): a row a character, named by its id, with
    /// its ad count and, while it is the one to watch for, its Unlocked/Watch button.
    /// </summary>
    static void BuildFreeCharacter(Transform _map, UIFreeCharacter _free, PanelManager _panels)
    {
        UIButton(_map, "FreeCharacter", () => _panels.EnableScreen(PanelID.FreeCharacters));
        UIButton(_free.transform, "Close", () => _panels.DisableScreen(PanelID.FreeCharacters));
        for (int i = 0; i < freeCharacters.Length; i++)
        {
            _free.freeCharacters.Add(new UIFreeCharacter.FreCharacter { id = freeCharacters[i].id, adCount = freeCharacters[i].ads });
            UIFreeCharacterButton button = Node(_free.transform, freeCharacters[i].id, _ui: true).AddComponent<UIFreeCharacterButton>();
            Set(button, "index", i);
            GameObject unlocked = Node(button.transform, "Unlocked", _ui: true);
            Set(button, "unlockedState", unlocked);
            UIButton(unlocked.transform, "Watch", button.WatchAd);
            Set(button, "lockedState", Node(button.transform, "Locked", _ui: true));
        }
    }

    /// <summary>The achievement header (AchiUnlocked): its clip shows the title and then asks for the next one.</summary>
    static void BuildAchievementHeader(UIAchievementUnlocked _header)
    {
        Animator animator = Child<Animator>(_header.transform, "Header");
        animator.gameObject.AddComponent<UIAchievementUnlockedNotifier>();
        EngineHost.AddAnimationEvent(animator, "AchiUnlocked", "DisableOrQueueNext");
        Set(_header, "animator", animator);
        Set(_header, "achievementTitle", Child<Text>(animator.transform, "Title"));
    }

    /// <summary>The hospital (Hospital): two beds with their timers, the waiting list, Back to the map.</summary>
    static void BuildHospital(UIHospital _hospital, PanelManager _panels)
    {
        Set(_hospital, "beds", new[] { Node(_hospital.transform, "Bed1", _ui: true).transform, Node(_hospital.transform, "Bed2", _ui: true).transform });
        Set(_hospital, "bedTimerTexts", new[] { Child<Text>(_hospital.transform, "Timer1"), Child<Text>(_hospital.transform, "Timer2") });
        UIWaitingListEntry entry = EngineHost.NewPrefab("Patient").AddComponent<UIWaitingListEntry>();
        Fill.All(entry.gameObject);
        Set(_hospital, "waitingListEntryPrefab", entry);
        UIButton(_hospital.transform, "Back", () => _panels.ReturnToScreen(PanelID.Map));
    }

    /// <summary>The character choice (Map/UICharacterSelect, opened by Map/CharacterSelect): a button a character, named by its id.</summary>
    static void BuildCharacterSelect(Transform _map, UICharacterSelect _select)
    {
        UIButton(_map, "CharacterSelect", () => _select.gameObject.SetActive(true));
        UIButton(_select.transform, "Close", () => _select.gameObject.SetActive(false));
        Set(_select, "charSelectButtons", Rows("Design/CSV/Characters/CharacterParams").Select(row =>
        {
            Button button = UIButton(_select.transform, row[0]);
            Child<Text>(button.transform, "Label");
            UICharacterSelectButton choice = button.gameObject.AddComponent<UICharacterSelectButton>();
            choice.id = row[0];
            button.onClick.AddListener(choice.SetCharacterID);
            return choice;
        }).ToArray());
    }
}
