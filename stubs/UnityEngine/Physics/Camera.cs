// Stand-in for UnityEngine.Camera: projection math only (camera space looks down +Z; screen origin bottom-left).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public enum MonoOrStereoscopicEye
        {
            Left = 0,
            Right = 1,
            Mono = 2,
        }

        static readonly List<Camera> all = new List<Camera>();

        [SerializeField] float m_FieldOfView = 60f;
        [SerializeField] bool m_Orthographic;
        [SerializeField] float m_OrthographicSize = 5f;
        [SerializeField] float m_NearClipPlane = 0.3f;
        [SerializeField] float m_FarClipPlane = 1000f;
        [SerializeField] Rect m_Rect = new Rect(0f, 0f, 1f, 1f);
        float m_Aspect;

        public Camera()
        {
            all.Add(this);
        }

        /// <summary>The first enabled camera tagged "MainCamera".</summary>
        public static Camera main
        {
            get
            {
                all.RemoveAll(c => c == null);
                return all.Find(c => c.isActiveAndEnabled && c.CompareTag("MainCamera"));
            }
        }

        /// <summary>Vertical field of view in degrees.</summary>
        public float fieldOfView { get { return m_FieldOfView; } set { m_FieldOfView = value; } }
        public bool orthographic { get { return m_Orthographic; } set { m_Orthographic = value; } }
        public float orthographicSize { get { return m_OrthographicSize; } set { m_OrthographicSize = value; } }
        public float nearClipPlane { get { return m_NearClipPlane; } set { m_NearClipPlane = value; } }
        public float farClipPlane { get { return m_FarClipPlane; } set { m_FarClipPlane = value; } }

        /// <summary>Viewport rectangle in normalised screen coordinates.</summary>
        public Rect rect { get { return m_Rect; } set { m_Rect = value; } }

        public Rect pixelRect
        {
            get { return new Rect(m_Rect.x * Screen.width, m_Rect.y * Screen.height, m_Rect.width * Screen.width, m_Rect.height * Screen.height); }
        }

        public int pixelWidth { get { return (int)pixelRect.width; } }
        public int pixelHeight { get { return (int)pixelRect.height; } }

        /// <summary>Width over height: of the pixel rectangle until set.</summary>
        public float aspect
        {
            get { return m_Aspect > 0f ? m_Aspect : pixelRect.width / pixelRect.height; }
            set { m_Aspect = value; }
        }

        /// <summary>Half width and half height of the view at a distance along the view axis.</summary>
        Vector2 HalfSize(float distance)
        {
            float h = m_Orthographic ? m_OrthographicSize : distance * Mathf.Tan(m_FieldOfView * 0.5f * Mathf.Deg2Rad);
            return new Vector2(h * aspect, h);
        }

        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 p = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            Vector2 half = HalfSize(p.z);
            return new Vector3(0.5f + 0.5f * p.x / half.x, 0.5f + 0.5f * p.y / half.y, p.z);
        }

        public Vector3 ViewportToWorldPoint(Vector3 position)
        {
            Vector2 half = HalfSize(position.z);
            Vector3 local = new Vector3((position.x * 2f - 1f) * half.x, (position.y * 2f - 1f) * half.y, position.z);
            return transform.position + transform.rotation * local;
        }

        public Vector3 ViewportToScreenPoint(Vector3 position)
        {
            Rect r = pixelRect;
            return new Vector3(r.x + position.x * r.width, r.y + position.y * r.height, position.z);
        }

        public Vector3 ScreenToViewportPoint(Vector3 position)
        {
            Rect r = pixelRect;
            return new Vector3((position.x - r.x) / r.width, (position.y - r.y) / r.height, position.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 position) { return ViewportToScreenPoint(WorldToViewportPoint(position)); }

        /// <summary>z is the distance in front of the camera.</summary>
        public Vector3 ScreenToWorldPoint(Vector3 position) { return ViewportToWorldPoint(ScreenToViewportPoint(position)); }

        /// <summary>From the near plane through the point.</summary>
        public Ray ViewportPointToRay(Vector3 position)
        {
            Vector3 near = ViewportToWorldPoint(new Vector3(position.x, position.y, m_NearClipPlane));
            Vector3 far = ViewportToWorldPoint(new Vector3(position.x, position.y, m_FarClipPlane));
            return new Ray(near, far - near);
        }

        public Ray ScreenPointToRay(Vector3 position) { return ViewportPointToRay(ScreenToViewportPoint(position)); }

        /// <summary>Corners in camera space at distance z: bottom-left, top-left, top-right, bottom-right.</summary>
        public void CalculateFrustumCorners(Rect viewport, float z, MonoOrStereoscopicEye eye, Vector3[] outCorners)
        {
            // The eye argument is ignored here and the corners always come from the camera's own
            // field of view or orthographic size; Unity uses it to choose a stereo eye's
            // projection when stereo rendering is on.
            if (outCorners == null || outCorners.Length < 4)
            {
                throw new ArgumentException("outCorners minimum size is 4", nameof(outCorners));
            }
            Vector2 half = HalfSize(z);
            float x0 = (viewport.xMin * 2f - 1f) * half.x, x1 = (viewport.xMax * 2f - 1f) * half.x;
            float y0 = (viewport.yMin * 2f - 1f) * half.y, y1 = (viewport.yMax * 2f - 1f) * half.y;
            outCorners[0] = new Vector3(x0, y0, z);
            outCorners[1] = new Vector3(x0, y1, z);
            outCorners[2] = new Vector3(x1, y1, z);
            outCorners[3] = new Vector3(x1, y0, z);
        }
    }
}
