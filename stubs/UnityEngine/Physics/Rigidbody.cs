// Stand-in for UnityEngine.Rigidbody, ForceMode and RigidbodyInterpolation (moves by velocity, gravity and drag; no solver).
using System.Collections.Generic;

namespace UnityEngine
{
    public enum ForceMode
    {
        Force = 0,
        Impulse = 1,
        VelocityChange = 2,
        Acceleration = 5,
    }

    public enum RigidbodyInterpolation
    {
        None = 0,
        Interpolate = 1,
        Extrapolate = 2,
    }

    public class Rigidbody : Component
    {
        internal static readonly List<Rigidbody> all = new List<Rigidbody>();

        [SerializeField] float m_Mass = 1f;
        [SerializeField] float m_Drag;
        [SerializeField] float m_AngularDrag = 0.05f;
        [SerializeField] bool m_UseGravity = true;
        [SerializeField] bool m_IsKinematic;
        [SerializeField] RigidbodyInterpolation m_Interpolate;

        Vector3 acceleration;
        Vector3 velocityChange;
        Vector3 angularAcceleration;
        Vector3 angularVelocityChange;

        public Rigidbody()
        {
            all.Add(this);
        }

        public Vector3 velocity { get; set; }

        /// <summary>Radians per second.</summary>
        public Vector3 angularVelocity { get; set; }

        public float mass { get { return m_Mass; } set { m_Mass = value; } }
        public float drag { get { return m_Drag; } set { m_Drag = value; } }
        public float angularDrag { get { return m_AngularDrag; } set { m_AngularDrag = value; } }
        public bool useGravity { get { return m_UseGravity; } set { m_UseGravity = value; } }
        public bool isKinematic { get { return m_IsKinematic; } set { m_IsKinematic = value; } }
        /// <summary>
        /// The value is only stored: transforms move only inside the step, so Interpolate and
        /// Extrapolate change nothing here, while Unity smooths the rendered transform between
        /// steps.
        /// </summary>
        public RigidbodyInterpolation interpolation { get { return m_Interpolate; } set { m_Interpolate = value; } }

        public Vector3 position { get { return transform.position; } set { transform.position = value; } }
        public Quaternion rotation { get { return transform.rotation; } set { transform.rotation = value; } }

        /// <summary>
        /// Sets the transform at once; Unity applies the move during the next physics step.
        /// </summary>
        public void MovePosition(Vector3 position) { transform.position = position; }
        public void MoveRotation(Quaternion rot) { transform.rotation = rot; }

        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
        {
            Accumulate(force, mode, ref acceleration, ref velocityChange);
        }

        /// <summary>Torque acts on the angular velocity as force on the velocity (unit inertia per unit mass).</summary>
        public void AddTorque(Vector3 torque, ForceMode mode = ForceMode.Force)
        {
            Accumulate(torque, mode, ref angularAcceleration, ref angularVelocityChange);
        }

        /// <summary>Pushes away from the explosion, which is taken upwardsModifier lower; the force fades to 0 at radius.</summary>
        public void AddExplosionForce(float explosionForce, Vector3 explosionPosition, float explosionRadius, float upwardsModifier = 0f, ForceMode mode = ForceMode.Force)
        {
            // Distance is measured from the body's position and only a force is added, never
            // torque; Unity measures to the closest point on the body's colliders and applies the
            // force there, which can also spin the body.
            Vector3 d = position - (explosionPosition - Vector3.up * upwardsModifier);
            float dist = d.magnitude;
            if (explosionRadius > 0f && dist > explosionRadius)
            {
                return;
            }
            float falloff = explosionRadius > 0f ? 1f - dist / explosionRadius : 1f;
            AddForce(d.normalized * (explosionForce * falloff), mode);
        }

        void Accumulate(Vector3 v, ForceMode mode, ref Vector3 perSecond, ref Vector3 immediate)
        {
            if (m_IsKinematic)
            {
                return;
            }
            switch (mode)
            {
                case ForceMode.Force: perSecond += v / m_Mass; break;
                case ForceMode.Acceleration: perSecond += v; break;
                case ForceMode.Impulse: immediate += v / m_Mass; break;
                default: immediate += v; break;
            }
        }

        /// <summary>Sweeps this body's collider boxes along direction; colliders overlapping at the start are not reported.</summary>
        public RaycastHit[] SweepTestAll(Vector3 direction, float maxDistance = Mathf.Infinity)
        {
            Vector3 dir = direction.normalized;
            var hits = new List<RaycastHit>();
            var own = Collider.all.FindAll(c => c.IsLive && c.attachedRigidbody == this);
            foreach (Collider other in Collider.all)
            {
                if (!other.IsLive || own.Contains(other))
                {
                    continue;
                }
                Bounds ob = other.bounds;
                RaycastHit best = default(RaycastHit);
                best.distance = float.PositiveInfinity;
                foreach (Collider mine in own)
                {
                    Bounds mb = mine.bounds;
                    Bounds expanded = new Bounds(ob.center, ob.size + mb.size);
                    if (expanded.Contains(mb.center) || !expanded.IntersectRay(new Ray(mb.center, dir), out float dist) || dist > maxDistance || dist >= best.distance)
                    {
                        continue;
                    }
                    Vector3 moved = mb.center + dir * dist;
                    best = new RaycastHit(other, ob.ClosestPoint(moved), Physics.FaceNormal(expanded, moved), dist);
                }
                if (best.collider != null)
                {
                    hits.Add(best);
                }
            }
            return hits.ToArray();
        }

        internal void Integrate(float dt)
        {
            if (!m_IsKinematic)
            {
                Vector3 v = velocity + velocityChange + acceleration * dt;
                if (m_UseGravity)
                {
                    v += Physics.gravity * dt;
                }
                velocity = v * Mathf.Clamp01(1f - m_Drag * dt);
                Vector3 w = angularVelocity + angularVelocityChange + angularAcceleration * dt;
                // Angular speed has no upper limit here; Unity caps it at
                // Rigidbody.maxAngularVelocity.
                angularVelocity = w * Mathf.Clamp01(1f - m_AngularDrag * dt);
                transform.position += velocity * dt;
                float speed = angularVelocity.magnitude;
                if (speed > 0f)
                {
                    transform.rotation = Quaternion.AngleAxis(speed * dt * Mathf.Rad2Deg, angularVelocity) * transform.rotation;
                }
            }
            acceleration = velocityChange = angularAcceleration = angularVelocityChange = Vector3.zero;
        }
    }
}
