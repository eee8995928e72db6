// Stand-in for UnityEngine.UI's graphics: Graphic, MaskableGraphic, Text and Image (holders; nothing is drawn).
namespace UnityEngine.UI
{
    public abstract class Graphic : MonoBehaviour
    {
        private static Material s_DefaultMaterial;

        [SerializeField] private Color m_Color = Color.white;
        [SerializeField] private Material m_Material;
        [SerializeField] private bool m_RaycastTarget = true;

        public virtual Color color
        {
            get { return m_Color; }
            set { m_Color = value; }
        }

        public bool raycastTarget
        {
            get { return m_RaycastTarget; }
            set { m_RaycastTarget = value; }
        }

        public static Material defaultGraphicMaterial
        {
            get
            {
                if (s_DefaultMaterial == null)
                {
                    s_DefaultMaterial = new Material(Shader.Find("UI/Default"));
                }
                return s_DefaultMaterial;
            }
        }

        public virtual Material material
        {
            get { return m_Material != null ? m_Material : defaultGraphicMaterial; }
            set { m_Material = value; }
        }
    }

    public abstract class MaskableGraphic : Graphic
    {
    }

    public class Text : MaskableGraphic
    {
        [SerializeField] private string m_Text = string.Empty;

        public virtual string text
        {
            get { return m_Text; }
            set { m_Text = value ?? string.Empty; }
        }
    }

    public class Image : MaskableGraphic
    {
        [SerializeField] private Sprite m_Sprite;
        [SerializeField] private float m_FillAmount = 1f;

        public Sprite sprite
        {
            get { return m_Sprite; }
            set { m_Sprite = value; }
        }

        public float fillAmount
        {
            get { return m_FillAmount; }
            set { m_FillAmount = Mathf.Clamp01(value); }
        }
    }
}
