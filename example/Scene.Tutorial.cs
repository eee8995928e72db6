// The tutorial of the scene: the FTUE panel with FTUEManager and one UI_FTUEScreen a screen, named by its key, each
// with the popup that tells the player what to do, what it points at, and the screen that follows it.
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Ids = PopupWindowContainer.PopupIDs;
using Buttons = FTUEManager.FTUEButtons;
using Arrows = FTUEManager.ArrowTypes;

public static partial class Scene
{
    /// <summary>
    /// Each screen in the chapters' order: its key, whether the map opening starts its chapter, the screen after it,
    /// its popup (Default_FTUE: the popup is the step, its Confirm completes the screen; Default_FTUE_2: Confirm only
    /// closes it and the screen waits for its step: a building selected, Repair, a costume tapped, the hospital
    /// button), the button it highlights and the arrow pointing at it.
    /// </summary>
    static readonly (string key, bool mapChapter, string next, Ids popup, Buttons focus, Arrows arrow)[] tutorial =
    {
        ("chapter_one_welcome_Start", true, "chapter_two_repair_building_Start", Ids.Default_FTUE, Buttons.None, Arrows.None),
        ("chapter_two_repair_building_Start", true, "chapter_two_repair_building_DumbVille_First", Ids.Default_FTUE_2, Buttons.None, Arrows.None),
        ("chapter_two_repair_building_DumbVille_First", false, "chapter_three_loot_box_Start", Ids.Default_FTUE_2, Buttons.Repair, Arrows.Down),
        ("chapter_three_loot_box_Start", true, "chapter_three_loot_box_Select_Done", Ids.Default_FTUE, Buttons.None, Arrows.None),
        ("chapter_three_loot_box_Select_Done", false, null, Ids.Default_FTUE_2, Buttons.Collections, Arrows.Down),
        ("chapter_hospital_Start", false, null, Ids.Default_FTUE, Buttons.None, Arrows.None),
        ("chapter_hospital_two_Start", false, null, Ids.Default_FTUE, Buttons.None, Arrows.None),
        ("chapter_hospital_three_Start", false, "chapter_hospital_three_Go_To", Ids.Default_FTUE, Buttons.None, Arrows.None),
        ("chapter_hospital_three_Go_To", false, "chapter_hospital_End", Ids.Default_FTUE_2, Buttons.Hospital, Arrows.Down),
        ("chapter_hospital_End", false, null, Ids.Default_FTUE, Buttons.None, Arrows.None),
        ("chapter_environments_Start", false, "chapter_environments_Danger", Ids.Default_FTUE_2, Buttons.None, Arrows.None),
        ("chapter_environments_Danger", false, null, Ids.Default_FTUE, Buttons.None, Arrows.None),
        ("chapter_plane_min_Minimum", false, null, Ids.Default_FTUE, Buttons.None, Arrows.None),
        ("chapter_plane_End", false, null, Ids.Default_FTUE, Buttons.None, Arrows.None),
        ("chapter_lost_helmet_Catching", false, null, Ids.Default_FTUE, Buttons.None, Arrows.None),
    };

    static void BuildTutorial(FTUEManager _ftue)
    {
        foreach ((string key, bool mapChapter, string next, Ids popup, Buttons focus, Arrows arrow) in tutorial)
        {
            UI_FTUEScreen screen = Child<UI_FTUEScreen>(_ftue.transform, key);
            screen.gameObject.SetActive(false);
            screen.bookmarkStart = key.EndsWith("_Start");
            screen.bookmarkTriggerType = mapChapter ? FTUEManager.BookmarkTriggerType.MapEnabled : FTUEManager.BookmarkTriggerType.Manual;
            screen.isLastFTUEScreen = key == "chapter_plane_End";
            screen.popupID = popup;
            screen.popupTitle = key + "_title";
            screen.popupMessage = key + "_message";
            screen.btnToFocusOn = focus;
            screen.arrowDirection = arrow;
            screen.onEnableEvent = new UnityEvent();
            screen.onDisableEvent = new UnityEvent();
        }
        foreach ((string key, bool mapChapter, string next, Ids popup, Buttons focus, Arrows arrow) in tutorial)
        {
            if (next != null)
            {
                _ftue.transform.Find(key).GetComponent<UI_FTUEScreen>().screenToShowOnComplete = _ftue.transform.Find(next).GetComponent<UI_FTUEScreen>();
            }
        }

        // The shop opens once the loot box chapter has told of it.
        _ftue.transform.Find("chapter_three_loot_box_Start").GetComponent<UI_FTUEScreen>().onDisableEvent.AddListener(() => ManagersMaster.UIMaster.UIMap.ShowShop(true));
        Transform popups = _ftue.transform.parent.Find(PanelID.Popups.ToString());
        popups.Find(Ids.Default_FTUE + "/Confirm").GetComponent<Button>().onClick.AddListener(_ftue.CompleteFTUEScreenIfNecessary);
    }
}
