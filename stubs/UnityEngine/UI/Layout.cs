// Stand-in for UnityEngine.UI's layout, scroll and canvas components: LayoutGroup, HorizontalLayoutGroup, ScrollRect, Canvas, CanvasGroup.
namespace UnityEngine.UI
{
    public abstract class LayoutGroup : MonoBehaviour
    {
    }

    /// <summary>
    /// Children are not arranged in this stub, unlike Unity's HorizontalLayoutGroup, which lays
    /// them out side by side.
    /// </summary>
    public class HorizontalLayoutGroup : LayoutGroup
    {
    }

    /// <summary>Holds its content and velocity; dragging it is the caller's work here.</summary>
    public class ScrollRect : MonoBehaviour
    {
        [SerializeField] private RectTransform m_Content;

        public RectTransform content
        {
            get { return m_Content; }
            set { m_Content = value; }
        }

        public Vector2 velocity { get; set; }
    }
}

namespace UnityEngine
{
    public sealed class Canvas : Behaviour
    {
    }

    public sealed class CanvasGroup : Behaviour
    {
        [SerializeField] private float m_Alpha = 1f;
        [SerializeField] private bool m_Interactable = true;
        [SerializeField] private bool m_BlocksRaycasts = true;

        public float alpha
        {
            get { return m_Alpha; }
            set { m_Alpha = Mathf.Clamp01(value); }
        }

        public bool interactable
        {
            get { return m_Interactable; }
            set { m_Interactable = value; }
        }

        public bool blocksRaycasts
        {
            get { return m_BlocksRaycasts; }
            set { m_BlocksRaycasts = value; }
        }
    }
}
