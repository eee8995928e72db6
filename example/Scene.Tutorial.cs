// The tutorial of the scene: the FTUE panel with FTUEManager and one UI_FTUEScreen a screen, named by its key, each
// with the popup that tells the player what to do and the screen that follows it.
using UnityEngine;

public static partial class Scene
{
    /// <summary>Each screen: its key, whether it starts a chapter that the map opening shows, and the screen after it.</summary>
    static readonly (string key, bool mapChapter, string next)[] tutorial =
    {
        ("chapter_one_welcome_Start", true, null),
        ("chapter_two_repair_building_Start", true, "chapter_two_repair_building_DumbVille_First"),
        ("chapter_two_repair_building_DumbVille_First", false, null),
        ("chapter_three_loot_box_Start", true, "chapter_three_loot_box_Select_Done"),
        ("chapter_three_loot_box_Select_Done", false, null),
        ("chapter_hospital_Start", false, null),
        ("chapter_hospital_two_Start", false, null),
        ("chapter_hospital_three_Start", false, "chapter_hospital_three_Go_To"),
        ("chapter_hospital_three_Go_To", false, "chapter_hospital_End"),
        ("chapter_hospital_End", false, null),
        ("chapter_environments_Start", false, "chapter_environments_Danger"),
        ("chapter_environments_Danger", false, null),
        ("chapter_plane_min_Minimum", false, null),
        ("chapter_plane_End", false, null),
        ("chapter_lost_helmet_Catching", false, null),
    };

    static void BuildTutorial(FTUEManager _ftue)
    {
        foreach ((string key, bool mapChapter, string next) in tutorial)
        {
            UI_FTUEScreen screen = Child<UI_FTUEScreen>(_ftue.transform, key);
            screen.gameObject.SetActive(false);
            screen.bookmarkStart = key.EndsWith("_Start");
            screen.bookmarkTriggerType = mapChapter ? FTUEManager.BookmarkTriggerType.MapEnabled : FTUEManager.BookmarkTriggerType.Manual;
            screen.popupID = PopupWindowContainer.PopupIDs.Default_FTUE;
            screen.popupTitle = key + "_title";
            screen.popupMessage = key + "_message";
        }
        foreach ((string key, bool mapChapter, string next) in tutorial)
        {
            if (next != null)
            {
                _ftue.transform.Find(key).GetComponent<UI_FTUEScreen>().screenToShowOnComplete = _ftue.transform.Find(next).GetComponent<UI_FTUEScreen>();
            }
        }
    }
}
