// The UI of the scene: UIMaster, its canvas and panels.
using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

public static partial class Scene
{
    /// <summary>Each panel of PanelManager and the UIMaster screen whose object it is; the others are blank objects.</summary>
    static readonly (PanelID id, Type screen)[] panels =
    {
        (PanelID.Splash, null), (PanelID.Map, typeof(UIMap)), (PanelID.Store, typeof(UIStore)), (PanelID.Travel, typeof(UITravel)),
        (PanelID.TravelTransition, null), (PanelID.Hospital, typeof(UIHospital)), (PanelID.FreeCharacters, typeof(UIFreeCharacter)),
        (PanelID.HUD_MiniGame, typeof(HUDManager)), (PanelID.EOR, typeof(UIEOR)), (PanelID.Unlock, typeof(UI_Unlock)),
        (PanelID.AchiUnlocked, typeof(UIAchievementUnlocked)), (PanelID.Tutorials, typeof(UIGameTutorials)),
        (PanelID.Popups, typeof(PopupWindowUI)), (PanelID.Syncing, null), (PanelID.BlockInput, null), (PanelID.FTUE, typeof(FTUEManager)),
    };

    /// <summary>Screens that are parts of the map panel rather than panels of their own, each shown by its button.</summary>
    static readonly Type[] mapParts = { typeof(UIMiniGameStart), typeof(UICharacterSelect), typeof(UICollections) };

    static UIMaster BuildUI(Transform _parent)
    {
        UIMaster ui = Child<UIMaster>(_parent, "UIMaster");
        Canvas canvas = Child<Canvas>(ui.transform, "Canvas");
        RectTransform canvasRect = canvas.gameObject.AddComponent<RectTransform>();
        canvasRect.localPosition = new Vector3(Screen.width / 2f, Screen.height / 2f, 0f);
        ui.canvasRectTransform = canvasRect;

        PanelManager panelManager = Child<PanelManager>(ui.transform, "PanelManager");
        Set(ui, "panelManager", panelManager);
        foreach ((PanelID id, Type screen) in panels)
        {
            GameObject panel = Node(canvasRect, id.ToString(), _active: false, _ui: true);
            if (screen != null)
            {
                SetScreen(ui, panel.AddComponent(screen));
            }
        }
        GameObject map = canvasRect.Find("Map").gameObject;
        foreach (Type part in mapParts)
        {
            SetScreen(ui, Node(map.transform, part.Name, _active: false, _ui: true).AddComponent(part));
        }
        foreach (Type always in new[] { typeof(UICurrency), typeof(UIScreenFlash), typeof(UIVignette), typeof(UIWarningObject) })
        {
            SetScreen(ui, Node(canvasRect, always.Name, _ui: true).AddComponent(always));
        }
        BuildPopups(ui.GetComponentInChildren<PopupWindowUI>(true));
        BuildTutorial(ui.GetComponentInChildren<FTUEManager>(true));
        Set(panelManager, "panels", panels.Select(p => new PanelManager.Panel { panelID = p.id, panelObject = canvasRect.Find(p.id.ToString()).gameObject }).ToArray());
        return ui;
    }

    /// <summary>Points the UIMaster field of the screen's type at it.</summary>
    static void SetScreen(UIMaster _ui, Component _screen)
    {
        FieldInfo field = typeof(UIMaster).GetFields(BindingFlags.Instance | BindingFlags.NonPublic).FirstOrDefault(f => f.FieldType == _screen.GetType());
        field?.SetValue(_ui, _screen);
    }
}
