// Stand-in for UnityEngine's renderers, meshes, materials and shaders: holders of the values set; nothing is drawn.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Shader.Find gives a new shader for any name in this stub, unlike Unity, which returns null
    /// when no shader of that name is found.
    /// </summary>
    public class Shader : Object
    {
        public static Shader Find(string name)
        {
            return new Shader { name = name };
        }
    }

    public class Material : Object
    {
        private readonly Dictionary<string, float> m_Floats = new Dictionary<string, float>();
        private readonly Dictionary<string, Color> m_Colors = new Dictionary<string, Color>();

        public Material(Shader shader)
        {
            this.shader = shader;
        }

        public Material(Material source)
        {
            shader = source.shader;
            name = source.name;
            mainTextureOffset = source.mainTextureOffset;
            m_Floats = new Dictionary<string, float>(source.m_Floats);
            m_Colors = new Dictionary<string, Color>(source.m_Colors);
        }

        public Shader shader { get; set; }
        public Vector2 mainTextureOffset { get; set; }

        public Color color
        {
            get { return GetColor("_Color"); }
            set { SetColor("_Color", value); }
        }

        public void SetFloat(string name, float value) { m_Floats[name] = value; }
        public float GetFloat(string name) { return m_Floats.TryGetValue(name, out float v) ? v : 0f; }
        public void SetColor(string name, Color value) { m_Colors[name] = value; }
        public Color GetColor(string name) { return m_Colors.TryGetValue(name, out Color v) ? v : default(Color); }
    }

    public class Mesh : Object
    {
        public Bounds bounds { get; set; }
    }

    public sealed class MeshFilter : Component
    {
        [SerializeField] private Mesh m_Mesh;

        public Mesh sharedMesh
        {
            get { return m_Mesh; }
            set { m_Mesh = value; }
        }
    }

    public class Renderer : Component
    {
        [SerializeField] private bool m_Enabled = true;
        [SerializeField] private Material[] m_Materials = new Material[0];
        private bool m_Instanced;

        public bool enabled
        {
            get { return m_Enabled; }
            set { m_Enabled = value; }
        }

        /// <summary>Nothing is drawn; every camera sees what is enabled and active.</summary>
        public bool isVisible
        {
            get { return m_Enabled && gameObject.activeInHierarchy; }
        }

        public Material sharedMaterial
        {
            get { return m_Materials.Length > 0 ? m_Materials[0] : null; }
            set
            {
                if (m_Materials.Length == 0)
                {
                    m_Materials = new Material[1];
                }
                m_Materials[0] = value;
                m_Instanced = false;
            }
        }

        public Material[] sharedMaterials
        {
            get { return (Material[])m_Materials.Clone(); }
            set { m_Materials = (Material[])value.Clone(); m_Instanced = false; }
        }

        /// <summary>Like Unity, the first read makes a copy of the shared material that belongs to this renderer alone.</summary>
        public Material material
        {
            get
            {
                if (!m_Instanced && sharedMaterial != null)
                {
                    Material copy = new Material(sharedMaterial);
                    copy.name = sharedMaterial.name + " (Instance)";
                    sharedMaterial = copy;
                    m_Instanced = true;
                }
                return sharedMaterial;
            }
            set { sharedMaterial = value; }
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    public sealed class TrailRenderer : Renderer
    {
        /// <summary>
        /// Clear does nothing in this stub, unlike Unity's TrailRenderer.Clear, which removes all
        /// points of the trail.
        /// </summary>
        public void Clear()
        {
        }
    }

    public sealed class LineRenderer : Renderer
    {
        [SerializeField] private Vector3[] m_Positions = new Vector3[2];

        public int positionCount
        {
            get { return m_Positions.Length; }
            set { Array.Resize(ref m_Positions, value); }
        }

        public void SetPosition(int index, Vector3 position) { m_Positions[index] = position; }
        public Vector3 GetPosition(int index) { return m_Positions[index]; }
    }
}
