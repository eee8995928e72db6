// The store part of the scene: the store panel with its tabs, products and popup, the bundle offer, the rate-me
// answers, the ad buttons' hiding, the mini-game tutorial panels, the debug menu, and the tutorial's highlight and
// arrow prefabs with the markers on the buttons the tutorial points at.
using System;
using System.Linq;
using System.Reflection;
using StandIn;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Purchasing;
using UnityEngine.UI;

public static partial class Scene
{
    /// <summary>
    /// Wires the store, the bundle offer, the rate-me popups, the mini-game tutorial panels, the
    /// debug menu and the tutorial pointers into a UI canvas that already holds the store, popups,
    /// tutorials and map objects, and adds the parts these need as children. BuildStorePart finds
    /// the shared objects once and hands them to one builder per area. Order matters at the end:
    /// BuildTutorialPointers runs last because it reads the map's shopButton field, which is set
    /// here just before; run earlier, FieldObject would make a new empty node in its place. Ad
    /// buttons are matched by the end of their path, and a missing one is skipped.
    /// </summary>
    static partial void BuildStorePart(UIMaster _ui, WorldSpaceMaster _world)
    {
        Transform canvas = _ui.canvasRectTransform;
        PopupWindowUI popups = canvas.GetComponentInChildren<PopupWindowUI>(true);
        PanelManager panels = _ui.GetComponentInChildren<PanelManager>(true);
        UIStore store = canvas.Find("Store").GetComponent<UIStore>();
        BuildStore(store, panels);
        UICurrency currency = canvas.GetComponentInChildren<UICurrency>(true);
        Set(currency, "currencyPlusBtn", UIButton(currency.transform, "Plus", currency.Switch).gameObject);
        UIStoreNotifier opener = store.gameObject.AddComponent<UIStoreNotifier>();
        Set(_ui.UIMap, "shopButton", UIButton(_ui.UIMap.transform, "Shop", opener.OpenGiftsPage, () => panels.SwitchToScreen(PanelID.Map, PanelID.Store)).gameObject);
        BuildOfferAndRateMe(popups);
        BuildGameTutorials(canvas.Find("Tutorials").GetComponent<UIGameTutorials>(), canvas, panels);
        BuildDebugMenu(canvas);
        foreach (string adButton in new[] { "UIMiniGameStart/ScoreMultiplier", "EOR/RetryScoreBoost" })
        {
            Transform button = canvas.GetComponentsInChildren<Transform>(true).FirstOrDefault(t => Session.Path(t).EndsWith("/" + adButton));
            if (button != null)
            {
                button.gameObject.AddComponent<HideOnNoAdContent>();
            }
        }
        BuildTutorialPointers(_ui, canvas.GetComponentInChildren<FTUEManager>(true));
    }

    /// <summary>A purchase or restore button: the DynamicButton that IAPButtonExtended requires, with its product's texts.</summary>
    static IAPButtonExtended ProductButton(Transform _parent, string _name, string _productId, IAPButtonExtended.ButtonType _type = IAPButtonExtended.ButtonType.Purchase)
    {
        // The node is made as a UI object, so the title and price texts and the button sit in a
        // RectTransform hierarchy.
        GameObject go = Node(_parent, _name, _ui: true);
        IAPButtonExtended button = go.AddComponent<IAPButtonExtended>();
        button.productId = _productId;
        button.buttonType = _type;
        button.titleText = Child<Text>(go.transform, "Title");
        button.priceText = Child<Text>(go.transform, "Price");
        // Each button gets its own event instance; BuildStore's mini-game unlocks add their
        // listeners to it.
        button.onPurchaseComplete = new IAPButtonExtended.OnPurchaseCompletedEvent();
        return button;
    }

    /// <summary>
    /// Store: the Coins and Gifts tabs (their clip sends UIStoreNotifier.EnableCoins/EnableGifts), the Coins page with
    /// the four coin packs, the two mini-game unlocks, No Ads and the Coin Doubler (Purchased once owned), Restore; the
    /// Gifts page (Store/Gifts) where the chest buttons go; the bundle offer button; the store's own popup.
    /// </summary>
    static void BuildStore(UIStore _store, PanelManager _panels)
    {
        Transform store = _store.transform;
        Animator tabs = Child<Animator>(store, "Tabs");
        tabs.gameObject.AddComponent<UIStoreNotifier>();
        // The tabs animator's clips "1" and "2" call these methods, which the UIStoreNotifier
        // added just above receives.
        EngineHost.AddAnimationEvent(tabs, "1", "EnableGifts");
        EngineHost.AddAnimationEvent(tabs, "2", "EnableCoins");
        Animator content = Child<Animator>(store, "Content");
        GameObject coinsPage = Node(store, "Coins", _ui: true);
        // An existing Gifts page is reused, so the chest buttons already placed there stay; it
        // starts hidden, and the Coins page is the one shown first.
        GameObject giftsPage = store.Find("Gifts") != null ? store.Find("Gifts").gameObject : Node(store, "Gifts", _ui: true);
        giftsPage.SetActive(false);
        Set(_store, "tabsAnimator", tabs);
        Set(_store, "baseContentAnimator", content);
        Set(_store, "iapBase", coinsPage);
        Set(_store, "giftsBase", giftsPage);
        // Each tab drives both animators and also swaps the pages directly, so the right page
        // shows even when no clip runs.
        Set(_store, "coinsButton", UIButton(tabs.transform, "CoinsTab", () => tabs.SetTrigger("1"), () => content.SetTrigger("Coins"), () => coinsPage.SetActive(true), () => giftsPage.SetActive(false)));
        Set(_store, "giftsButton", UIButton(tabs.transform, "GiftsTab", () => tabs.SetTrigger("2"), () => content.SetTrigger("Gifts"), () => coinsPage.SetActive(false), () => giftsPage.SetActive(true)));

        // Makes four buttons, currencypack_1 to currencypack_4; each name is both the object name
        // and the product id.
        for (int i = 1; i <= 4; i++)
        {
            ProductButton(coinsPage.transform, "currencypack_" + i, "currencypack_" + i);
        }
        // Each unlock pairs its product key with the map it depends on and the game it opens, for
        // example "minigame3" with Space and SpaceDrift.
        foreach ((string product, MapType map, MiniGameType game) in new[] { ("minigame2", MapType.Egypt, MiniGameType.PyramidRun), ("minigame3", MapType.Space, MiniGameType.SpaceDrift) })
        {
            IAPButtonExtended button = ProductButton(coinsPage.transform, product, product);
            UIStoreIAPMiniGame entry = button.gameObject.AddComponent<UIStoreIAPMiniGame>();
            Set(entry, "mapDependency", map);
            Set(entry, "miniGame", game);
            Set(entry, "iAPKey", product);
            // The purchased product passed by the event is ignored; the entry already knows its
            // key.
            button.onPurchaseComplete.AddListener(_product => entry.PurchaseSuccessful());
        }
        foreach (string product in new[] { "noads", "doublexp" })
        {
            // NotPurchased holds the Buy button and Purchased a plain label; the entry gets both,
            // along with the key it checks.
            UIStoreIAPNonConsumableButton entry = Child<UIStoreIAPNonConsumableButton>(coinsPage.transform, product);
            GameObject notPurchased = Node(entry.transform, "NotPurchased", _ui: true);
            ProductButton(notPurchased.transform, "Buy", product);
            GameObject purchased = Node(entry.transform, "Purchased", _ui: true);
            Child<Text>(purchased.transform, "Label").text = "Purchased";
            Set(entry, "iAPKey", product);
            Set(entry, "notPurchased", notPurchased);
            Set(entry, "purchased", purchased);
        }
        // A Restore button has no product, so its product id is empty.
        ProductButton(coinsPage.transform, "Restore", "", IAPButtonExtended.ButtonType.Restore);

        Set(_store, "fppButton", UIButton(store, "FPP", _store.FPPPressed).gameObject);
        UIButton(store, "Back", _panels.NavigateBack);

        // The popup starts inactive. Confirm and Cancel both run the store's handler and then hide
        // it.
        GameObject popup = Node(store, "StorePopup", _active: false, _ui: true);
        Set(_store, "storePopup", popup);
        Set(_store, "storePopupAnimator", popup.AddComponent<Animator>());
        Set(_store, "popupDescription", Child<Text>(popup.transform, "Description"));
        UIButton(popup.transform, "Confirm", _store.ConfirmPopup, () => popup.SetActive(false));
        Set(_store, "popupCancelButton", UIButton(popup.transform, "Cancel", _store.CancelPopup, () => popup.SetActive(false)).gameObject);
    }

    /// <summary>
    /// The bundle offer's popup (Popups/Popup_FPP): its countdown (UIFPPNotifier) and Buy, which closes it and buys
    /// "fpp" through the store. The rate-me popups: Are you enjoying? Yes (Confirm) / No; Rate us? Yes (Confirm) / No / Later.
    /// </summary>
    static void BuildOfferAndRateMe(PopupWindowUI _popups)
    {
        // The offer popup is found by the enum member's name, so the child must be named exactly
        // Popup_FPP.
        Transform offer = _popups.transform.Find(PopupWindowContainer.PopupIDs.Popup_FPP.ToString());
        Set(offer.gameObject.AddComponent<UIFPPNotifier>(), "countdownText", Child<Text>(offer, "Countdown"));
        // The Buy button buys the "fpp" product, and a click also confirms, which closes the
        // popup.
        ProductButton(offer, "Buy", IAPManager.kProductFPP).GetComponent<Button>().onClick.AddListener(_popups.OnConfirm);

        UIRateMe rateMe = _popups.gameObject.AddComponent<UIRateMe>();
        // The app's own identifier is the bundle id the rate-me code gets.
        Set(rateMe, "AndroidBundleID", Application.identifier);
        Transform enjoying = _popups.transform.Find(PopupWindowContainer.PopupIDs.AreYouEnjoyingPopup.ToString());
        // Confirm already exists on these popups and is only given a listener; No and Later are
        // new buttons that answer and then close the popup through OnCancel.
        enjoying.Find("Confirm").GetComponent<Button>().onClick.AddListener(() => rateMe.AreYouEnjoyingResponse(true));
        UIButton(enjoying, "No", () => rateMe.AreYouEnjoyingResponse(false), _popups.OnCancel);
        Transform rate = _popups.transform.Find(PopupWindowContainer.PopupIDs.RateUsPopup.ToString());
        // The responses are passed as the enum's int value, since the method takes an int.
        rate.Find("Confirm").GetComponent<Button>().onClick.AddListener(() => rateMe.WouldYouLikeToRateUsResponse((int)UIRateMe.RateUsResponse.Yes));
        UIButton(rate, "No", () => rateMe.WouldYouLikeToRateUsResponse((int)UIRateMe.RateUsResponse.No), _popups.OnCancel);
        UIButton(rate, "Later", () => rateMe.WouldYouLikeToRateUsResponse((int)UIRateMe.RateUsResponse.Later), _popups.OnCancel);
    }

    /// <summary>
    /// Tutorials: one panel a mini-game with its Close; each game of the list has its How to play button
    /// (Map/UIMiniGameSelect/{type}_HowToPlay, UIShowGameTutorial).
    /// </summary>
    static void BuildGameTutorials(UIGameTutorials _tutorials, Transform _canvas, PanelManager _panels)
    {
        MiniGameType[] games = { MiniGameType.AeroplaneCruise, MiniGameType.SkiAdventure, MiniGameType.PyramidRun, MiniGameType.SpaceDrift };
        // Falls back to Map itself when there is no UIMiniGameSelect, so the How to play buttons
        // always have a parent.
        Transform select = _canvas.Find("Map/UIMiniGameSelect") ?? _canvas.Find("Map");
        UIGameTutorials.PanelMapper[] mappers = new UIGameTutorials.PanelMapper[games.Length];
        for (int i = 0; i < games.Length; i++)
        {
            // Each panel is named after its game and starts hidden; the mapper at the same index
            // links the game to its panel.
            GameObject panel = Node(_tutorials.transform, games[i].ToString(), _active: false, _ui: true);
            Child<Text>(panel.transform, "Text").text = "How to play " + games[i];
            // Close hides the whole Tutorials screen, not just this panel.
            UIButton(panel.transform, "Close", () => _panels.DisableScreen(PanelID.Tutorials));
            mappers[i] = new UIGameTutorials.PanelMapper { miniGame = games[i], panel = panel };
            // The How to play button is named "{type}_HowToPlay", for example
            // SkiAdventure_HowToPlay, and shows the tutorial for the game stored on it.
            UIShowGameTutorial show = UIButton(select, games[i] + "_HowToPlay").gameObject.AddComponent<UIShowGameTutorial>();
            Set(show, "miniGameType", games[i]);
            show.GetComponent<Button>().onClick.AddListener(show.Show);
        }
        Set(_tutorials, "panels", mappers);
    }

    /// <summary>DebugMenu: Toggle shows its panel, whose buttons call the cheats.</summary>
    static void BuildDebugMenu(Transform _canvas)
    {
        UIDebugMenu menu = Child<UIDebugMenu>(_canvas, "DebugMenu");
        // The RectTransform makes the menu a UI object, so its Panel and Toggle children lay out
        // on the canvas.
        menu.gameObject.AddComponent<RectTransform>();
        GameObject panel = Node(menu.transform, "Panel", _active: false, _ui: true);
        Set(menu, "panels", new[] { panel });
        UIButton(menu.transform, "Toggle", menu.ToggleDebugPanel);
        (string name, UnityAction action)[] cheats =
        {
            ("AddTokens", menu.AddTokens), ("UnlockAllCharacters", menu.UnlockAllCharacters), ("UnlockAllCosmetics", menu.UnlockAllCosmetics),
            ("NoLives", () => menu.SetAllCharacterLifeCount(0)), ("OneLife", () => menu.SetAllCharacterLifeCount(1)),
            ("CompleteAllAchievements", menu.CompleteAllAchievements), ("FillStorages", menu.FillStorages), ("AutoBuild", menu.AutoBuildActiveMap),
            ("ToDumbville", menu.NavigateToDumbVille), ("ToEgypt", menu.NavigateToEgypt), ("Framerate", menu.ToggleFramerate),
            ("SkipFTUE", menu.SkipCurrentFTUE), ("Reset", menu.Reset),
        };
        foreach ((string name, UnityAction action) in cheats)
        {
            UIButton(panel.transform, name, action);
        }
    }

    /// <summary>
    /// The tutorial's highlight and arrow prefabs (UI_FTUEHighlight following its target), and a UI_FTUEMapButton on
    /// each button a tutorial screen points at; a button a screen waits for completes that screen.
    /// </summary>
    static void BuildTutorialPointers(UIMaster _ui, FTUEManager _ftue)
    {
        Set(_ftue, "highlightPrefabs", new[] { PointerPrefab("FTUE_Highlight_Darkonator") });
        // Makes one arrow prefab for each ArrowTypes name, taken in the order of their values, for
        // example FTUE_Arrow_ followed by the first name.
        Set(_ftue, "arrowPrefabs", Enum.GetNames(typeof(FTUEManager.ArrowTypes)).Select(a => PointerPrefab("FTUE_Arrow_" + a)).ToArray());

        // Collected once, including inactive objects, so the name searches below can find hidden
        // screens.
        Transform[] all = _ui.GetComponentsInChildren<Transform>(true);
        Component map = _ui.GetComponentInChildren<UIMap>(true);
        Component start = _ui.GetComponentInChildren<UIMiniGameStart>(true);
        // Only Repair and the hospital's disabled Play button complete the current tutorial screen
        // when pressed; the others are only marked.
        Mark(FieldObject(map, "repairButtonActive"), FTUEManager.FTUEButtons.Repair, _ftue, true);
        Mark(FieldObject(map, "shopButton"), FTUEManager.FTUEButtons.Shop, _ftue, false);
        Mark(_ui.GetComponentsInChildren<PurchaseChestButton>(true).FirstOrDefault()?.gameObject, FTUEManager.FTUEButtons.Chest, _ftue, false);
        // Takes the first object in hierarchy order with this name and a Button component; when
        // none exists, null is passed and Mark does nothing.
        Mark(all.FirstOrDefault(t => t.name == "Collections" && t.GetComponent<Button>())?.gameObject, FTUEManager.FTUEButtons.Collections, _ftue, false);
        Mark(all.FirstOrDefault(t => t.name == "MiniGames" && t.GetComponent<Button>())?.gameObject, FTUEManager.FTUEButtons.MiniGames, _ftue, false);
        Mark(all.FirstOrDefault(t => t.name == "Play" && t.GetComponent<Button>())?.gameObject, FTUEManager.FTUEButtons.Play, _ftue, false);
        Mark(FieldObject(start, "disabledPlayButton"), FTUEManager.FTUEButtons.Hospital, _ftue, true);
        Mark(all.FirstOrDefault(t => t.name == "Travel" && t.GetComponent<Button>())?.gameObject, FTUEManager.FTUEButtons.Travel, _ftue, false);
    }

    static GameObject PointerPrefab(string _name)
    {
        GameObject prefab = EngineHost.NewPrefab(_name);
        // The RectTransform is added first, so the highlight can be given it along with the follow
        // script that keeps it on its target.
        RectTransform rect = prefab.AddComponent<RectTransform>();
        UI_FTUEHighlight highlight = prefab.AddComponent<UI_FTUEHighlight>();
        Set(highlight, "rectTransform", rect);
        Set(highlight, "followScript", prefab.AddComponent<StickToOtherTransformsPosition>());
        return prefab;
    }

    /// <summary>The object in the component's GameObject field; one is made, as Fill would, where the scene has none yet.</summary>
    static GameObject FieldObject(Component _owner, string _field)
    {
        // With no owner there is nothing to read or fill, so the marker for that button is
        // skipped.
        if (_owner == null)
        {
            return null;
        }
        // The field is read by reflection and may be private.
        FieldInfo field = _owner.GetType().GetField(_field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
        GameObject go = field.GetValue(_owner) as GameObject;
        if (go == null)
        {
            // The new node is named after the field and written back into it, so later reads of
            // the field get this same object.
            go = Node(_owner.transform, _field, _ui: true);
            field.SetValue(_owner, go);
        }
        return go;
    }

    /// <summary>The button is marked; where <paramref name="_completesScreen"/>, a press completes the tutorial screen that is up.</summary>
    static void Mark(GameObject _button, FTUEManager.FTUEButtons _buttonToMap, FTUEManager _ftue, bool _completesScreen)
    {
        // A button that could not be found is skipped, so a screen without it still builds.
        if (_button == null)
        {
            return;
        }
        // The map button marker works in UI space, so a RectTransform is added where the object
        // has none.
        if (_button.GetComponent<RectTransform>() == null)
        {
            _button.AddComponent<RectTransform>();
        }
        _button.AddComponent<UI_FTUEMapButton>().buttonToMap = _buttonToMap;
        // A screen is completed only when the object is really a Button; otherwise it is just
        // marked.
        if (_completesScreen && _button.GetComponent<Button>() != null)
        {
            _button.GetComponent<Button>().onClick.AddListener(_ftue.CompleteFTUEScreenIfNecessary);
        }
    }
}
