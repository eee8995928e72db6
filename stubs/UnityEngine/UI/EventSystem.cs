// Stand-in for UnityEngine.EventSystems.EventSystem: whether the pointer is over the UI, by the screen rectangles of the graphics.
using System.Collections.Generic;
using UnityEngine.UI;

namespace UnityEngine.EventSystems
{
    public class EventSystem : MonoBehaviour
    {
        private static readonly List<EventSystem> s_Systems = new List<EventSystem>();

        public static EventSystem current
        {
            get
            {
                s_Systems.RemoveAll(s => s == null);
                return s_Systems.Count > 0 ? s_Systems[0] : null;
            }
        }

        private void OnEnable()
        {
            s_Systems.Add(this);
        }

        private void OnDisable()
        {
            s_Systems.Remove(this);
        }

        /// <summary>True when the pointer is inside the rectangle of an active raycast-target graphic under an enabled canvas; a screen-space canvas puts UI positions in pixels (rotation is ignored).</summary>
        public bool IsPointerOverGameObject()
        {
            Vector2 pointer = Input.mousePosition;
            foreach (Graphic graphic in FindObjectsOfType<Graphic>())
            {
                RectTransform rt = graphic.transform as RectTransform;
                Canvas canvas = graphic.GetComponentInParent<Canvas>();
                CanvasGroup group = graphic.GetComponentInParent<CanvasGroup>();
                if (rt == null || !graphic.enabled || !graphic.raycastTarget || canvas == null || !canvas.enabled || (group != null && !group.blocksRaycasts))
                {
                    continue;
                }
                Rect local = rt.rect;
                Vector3 scale = rt.lossyScale;
                Vector3 position = rt.position;
                Rect screen = new Rect(position.x + local.x * scale.x, position.y + local.y * scale.y, local.width * scale.x, local.height * scale.y);
                if (screen.Contains(pointer))
                {
                    return true;
                }
            }
            return false;
        }
    }
}
