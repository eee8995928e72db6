// The UI of the scene: UIMaster, its canvas and panels.
using UnityEngine;
using UnityEngine.UI;

public static partial class Scene
{
    static UIMaster BuildUI(Transform _parent)
    {
        UIMaster ui = Child<UIMaster>(_parent, "UIMaster");
        return ui;
    }
}
