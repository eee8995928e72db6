// Stand-in for UnityEngine.LayerMask, with the project's layer table.
using System;

namespace UnityEngine
{
    /// <summary>
    /// Layer names come from a fixed 32-entry table, not project settings; the empty-string guard
    /// keeps blank slots from matching, and GetMask skips unknown names.
    /// </summary>
    [Serializable]
    public struct LayerMask
    {
        // The project's layers (Unity's built-ins 0-5, then the game's). The game's Layer enum must match these numbers.
        static readonly string[] names =
        {
            "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "",
            "Player", "Obstacle", "Pickup", "ObstacleTrigger", "Collidable", "Ground", "MapItem", "PlayerAlt",
            "", "ignorePC", "", "", "", "", "", "",
            "", "", "", "", "", "", "", "",
        };

        [SerializeField] int m_Mask;

        public int value { get { return m_Mask; } set { m_Mask = value; } }

        public static implicit operator int(LayerMask mask) { return mask.m_Mask; }
        public static implicit operator LayerMask(int intVal) { return new LayerMask { m_Mask = intVal }; }

        public static int NameToLayer(string layerName)
        {
            return string.IsNullOrEmpty(layerName) ? -1 : Array.IndexOf(names, layerName);
        }

        public static string LayerToName(int layer)
        {
            return layer >= 0 && layer < names.Length ? names[layer] : "";
        }

        public static int GetMask(params string[] layerNames)
        {
            int mask = 0;
            foreach (string n in layerNames)
            {
                int layer = NameToLayer(n);
                if (layer != -1)
                {
                    mask |= 1 << layer;
                }
            }
            return mask;
        }
    }
}
