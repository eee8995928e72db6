// Stand-in for UnityEngine.Collider, BoxCollider, SphereCollider and CapsuleCollider (world axis-aligned boxes).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Collider : Component
    {
        internal static readonly List<Collider> all = new List<Collider>();

        [SerializeField] bool m_Enabled = true;
        [SerializeField] bool m_IsTrigger;

        public Collider()
        {
            all.Add(this);
        }

        public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }
        public bool isTrigger { get { return m_IsTrigger; } set { m_IsTrigger = value; } }

        public Rigidbody attachedRigidbody { get { return GetComponentInParent<Rigidbody>(); } }

        /// <summary>
        /// The box is computed the same way whether or not the collider is enabled or its object
        /// active; Unity gives an empty box for a disabled collider or an inactive object.
        /// </summary>
        public Bounds bounds { get { return WorldBounds(); } }

        /// <summary>Takes part in physics: enabled and on an object active in the hierarchy.</summary>
        internal bool IsLive { get { return this != null && m_Enabled && gameObject.activeInHierarchy; } }

        internal virtual Bounds WorldBounds()
        {
            return new Bounds(transform.position, Vector3.zero);
        }

        /// <summary>World box of a local box given by centre and half extents, under this transform.</summary>
        protected Bounds LocalBoxToWorld(Vector3 center, Vector3 halfExtents)
        {
            Vector3 e = Abs(transform.TransformVector(new Vector3(halfExtents.x, 0f, 0f)))
                + Abs(transform.TransformVector(new Vector3(0f, halfExtents.y, 0f)))
                + Abs(transform.TransformVector(new Vector3(0f, 0f, halfExtents.z)));
            return new Bounds(transform.TransformPoint(center), e * 2f);
        }

        static Vector3 Abs(Vector3 v) { return new Vector3(Math.Abs(v.x), Math.Abs(v.y), Math.Abs(v.z)); }

        /// <summary>
        /// Uses the world box, so for spheres, capsules and rotated boxes the point can lie off the
        /// real surface; Unity's ClosestPoint follows the collider's actual shape.
        /// </summary>
        public Vector3 ClosestPoint(Vector3 position) { return bounds.ClosestPoint(position); }

        public Vector3 ClosestPointOnBounds(Vector3 position) { return bounds.ClosestPoint(position); }
    }

    public class BoxCollider : Collider
    {
        [SerializeField] Vector3 m_Center = Vector3.zero;
        [SerializeField] Vector3 m_Size = Vector3.one;

        public Vector3 center { get { return m_Center; } set { m_Center = value; } }
        public Vector3 size { get { return m_Size; } set { m_Size = value; } }

        internal override Bounds WorldBounds() { return LocalBoxToWorld(m_Center, m_Size * 0.5f); }
    }

    public class SphereCollider : Collider
    {
        [SerializeField] Vector3 m_Center = Vector3.zero;
        [SerializeField] float m_Radius = 0.5f;

        public Vector3 center { get { return m_Center; } set { m_Center = value; } }
        public float radius { get { return m_Radius; } set { m_Radius = value; } }

        internal override Bounds WorldBounds()
        {
            Vector3 s = transform.lossyScale;
            float r = m_Radius * Math.Max(Math.Abs(s.x), Math.Max(Math.Abs(s.y), Math.Abs(s.z)));
            return new Bounds(transform.TransformPoint(m_Center), Vector3.one * (r * 2f));
        }
    }

    public class CapsuleCollider : Collider
    {
        [SerializeField] Vector3 m_Center = Vector3.zero;
        [SerializeField] float m_Radius = 0.5f;
        [SerializeField] float m_Height = 2f;
        [SerializeField] int m_Direction = 1;

        public Vector3 center { get { return m_Center; } set { m_Center = value; } }
        public float radius { get { return m_Radius; } set { m_Radius = value; } }
        public float height { get { return m_Height; } set { m_Height = value; } }

        /// <summary>Axis of the height: 0 X, 1 Y, 2 Z.</summary>
        public int direction { get { return m_Direction; } set { m_Direction = value; } }

        internal override Bounds WorldBounds()
        {
            // The box is then stretched by each axis's own scale, so a non-uniform scale also
            // stretches the round part; Unity scales a capsule's radius by the larger scale of the
            // two axes that are not its direction.
            Vector3 e = Vector3.one * m_Radius;
            e[m_Direction] = Math.Max(m_Height * 0.5f, m_Radius);
            return LocalBoxToWorld(m_Center, e);
        }
    }
}
