// Stand-in for UnityEngine.Physics, RaycastHit, Collision and ContactPoint (axis-aligned boxes, overlap events, no solver).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public struct RaycastHit
    {
        internal RaycastHit(Collider collider, Vector3 point, Vector3 normal, float distance)
        {
            this.collider = collider;
            this.point = point;
            this.normal = normal;
            this.distance = distance;
        }

        public Collider collider { get; }
        public Vector3 point { get; set; }
        public Vector3 normal { get; set; }
        public float distance { get; set; }
        public Rigidbody rigidbody { get { return collider != null ? collider.attachedRigidbody : null; } }

        /// <summary>The Rigidbody's transform when the collider has one, else the collider's (Unity's rule).</summary>
        public Transform transform
        {
            get
            {
                Rigidbody body = rigidbody;
                return body != null ? body.transform : collider != null ? collider.transform : null;
            }
        }
    }

    public struct ContactPoint
    {
        internal ContactPoint(Vector3 point, Vector3 normal, Collider thisCollider, Collider otherCollider)
        {
            this.point = point;
            this.normal = normal;
            this.thisCollider = thisCollider;
            this.otherCollider = otherCollider;
        }

        public Vector3 point { get; }
        public Vector3 normal { get; }
        public Collider thisCollider { get; }
        public Collider otherCollider { get; }
    }

    /// <summary>What one side is told about the other when they start touching.</summary>
    public class Collision
    {
        internal Collision(Collider collider, ContactPoint[] contacts)
        {
            this.collider = collider;
            this.contacts = contacts;
        }

        public Collider collider { get; }
        public ContactPoint[] contacts { get; }
        public Rigidbody rigidbody { get { return collider.attachedRigidbody; } }
        public Transform transform { get { return rigidbody != null ? rigidbody.transform : collider.transform; } }
        public GameObject gameObject { get { return transform.gameObject; } }
    }

    public static class Physics
    {
        public const int IgnoreRaycastLayer = 1 << 2;
        public const int DefaultRaycastLayers = ~IgnoreRaycastLayer;
        public const int AllLayers = ~0;

        public static Vector3 gravity { get; set; } = new Vector3(0f, -9.81f, 0f);

        static HashSet<(Collider, Collider)> triggerPairs = new HashSet<(Collider, Collider)>();
        static HashSet<(Collider, Collider)> collisionPairs = new HashSet<(Collider, Collider)>();

        public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
        {
            return Raycast(new Ray(origin, direction), out RaycastHit _, maxDistance, layerMask);
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
        {
            return Raycast(new Ray(origin, direction), out hitInfo, maxDistance, layerMask);
        }

        public static bool Raycast(Ray ray, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
        {
            return Raycast(ray, out RaycastHit _, maxDistance, layerMask);
        }

        /// <summary>Nearest hit on a collider box; triggers count, colliders that hold the origin do not (Unity's defaults).</summary>
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
        {
            hitInfo = default(RaycastHit);
            float best = maxDistance;
            foreach (Collider c in Collider.all)
            {
                if (!c.IsLive || (layerMask & (1 << c.gameObject.layer)) == 0)
                {
                    continue;
                }
                Bounds b = c.bounds;
                if (!b.Contains(ray.origin) && b.IntersectRay(ray, out float d) && d <= best)
                {
                    best = d;
                    Vector3 p = ray.GetPoint(d);
                    hitInfo = new RaycastHit(c, p, FaceNormal(b, p), d);
                }
            }
            return hitInfo.collider != null;
        }

        /// <summary>Outward normal of the box face nearest to a point on it.</summary>
        internal static Vector3 FaceNormal(Bounds b, Vector3 p)
        {
            Vector3 lo = b.min, hi = b.max, n = Vector3.zero;
            float nearest = float.PositiveInfinity;
            for (int i = 0; i < 3; i++)
            {
                float dl = Math.Abs(p[i] - lo[i]), dh = Math.Abs(hi[i] - p[i]);
                if (Math.Min(dl, dh) < nearest)
                {
                    nearest = Math.Min(dl, dh);
                    n = Vector3.zero;
                    n[i] = dl < dh ? -1f : 1f;
                }
            }
            return n;
        }

        /// <summary>One fixed step: moves the bodies, then sends trigger and collision messages for boxes that start or stop overlapping.</summary>
        internal static void Step(float dt)
        {
            Collider.all.RemoveAll(c => c == null);
            Rigidbody.all.RemoveAll(r => r == null);
            foreach (Rigidbody body in Rigidbody.all.ToArray())
            {
                if (body.gameObject.activeInHierarchy)
                {
                    body.Integrate(dt);
                }
            }

            var live = Collider.all.FindAll(c => c.IsLive);
            var bodies = live.ConvertAll(c => c.attachedRigidbody);
            var boxes = live.ConvertAll(c => c.bounds);
            var triggers = new HashSet<(Collider, Collider)>();
            var collisions = new HashSet<(Collider, Collider)>();
            var messages = new List<Action>();
            // Only enter and exit messages are built; Unity also sends OnTriggerStay and
            // OnCollisionStay every step while a pair keeps touching.
            for (int i = 0; i < live.Count; i++)
            {
                for (int j = i + 1; j < live.Count; j++)
                {
                    Rigidbody ra = bodies[i], rb = bodies[j];
                    if ((ra == null && rb == null) || (ra != null && ra == rb) || !boxes[i].Intersects(boxes[j]))
                    {
                        continue;
                    }
                    Collider a = live[i], b = live[j];
                    if (a.isTrigger || b.isTrigger)
                    {
                        triggers.Add((a, b));
                        if (!triggerPairs.Contains((a, b)))
                        {
                            messages.Add(() => SendPair("OnTriggerEnter", a, b, b, a));
                        }
                    }
                    else if ((ra != null && !ra.isKinematic) || (rb != null && !rb.isKinematic))
                    {
                        collisions.Add((a, b));
                        if (!collisionPairs.Contains((a, b)))
                        {
                            Bounds bb = boxes[j];
                            // One contact is reported, at the centre of the two boxes' overlap,
                            // with its normal taken from the face of b's box nearest a's centre;
                            // Unity reports the points where the shapes actually touch.
                            Vector3 point = Overlap(boxes[i], bb).center;
                            Vector3 normal = FaceNormal(bb, bb.ClosestPoint(boxes[i].center));
                            messages.Add(() => SendPair("OnCollisionEnter", a, b,
                                new Collision(b, new[] { new ContactPoint(point, normal, a, b) }),
                                new Collision(a, new[] { new ContactPoint(point, -normal, b, a) })));
                        }
                    }
                }
            }
            foreach (var pair in triggerPairs)
            {
                if (!triggers.Contains(pair) && pair.Item1.IsLive && pair.Item2.IsLive)
                {
                    messages.Add(() => SendPair("OnTriggerExit", pair.Item1, pair.Item2, pair.Item2, pair.Item1));
                }
            }
            triggerPairs = triggers;
            // Collision pairs that stop overlapping are dropped without any message, so
            // OnCollisionExit is never sent here, unlike in Unity.
            collisionPairs = collisions;
            foreach (Action send in messages)
            {
                send();
            }
        }

        static Bounds Overlap(Bounds a, Bounds b)
        {
            Bounds o = new Bounds();
            o.SetMinMax(Vector3.Max(a.min, b.min), Vector3.Min(a.max, b.max));
            return o;
        }

        /// <summary>Sends to each side's object, and to its Rigidbody's object when that is another one.</summary>
        static void SendPair(string message, Collider a, Collider b, object argForA, object argForB)
        {
            Send(message, a, argForA);
            Send(message, b, argForB);
        }

        static void Send(string message, Collider c, object arg)
        {
            if (c == null)
            {
                return;
            }
            Rigidbody body = c.attachedRigidbody;
            c.gameObject.SendMessage(message, arg, SendMessageOptions.DontRequireReceiver);
            if (body != null && body.gameObject != c.gameObject)
            {
                body.gameObject.SendMessage(message, arg, SendMessageOptions.DontRequireReceiver);
            }
        }
    }
}
