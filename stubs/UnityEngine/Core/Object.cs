// Stand-in for UnityEngine.Object: identity, Unity's null rules, Instantiate, Destroy and the finders.
using System;
using System.Collections.Generic;
using StandIn;

namespace UnityEngine
{
    /// <summary>
    /// Instance ids come from a counter that starts at one, and copies made by CloneAsset take the
    /// next id. A destroyed object equals null and tests false through a flag that the host's
    /// destruction sets. Destroy only queues the object with its due game time, and the host's
    /// frame loop destroys it then.
    /// </summary>
    public class Object
    {
        static int s_NextId;
        int m_InstanceID = ++s_NextId;
        string m_Name = "";
        internal bool m_Destroyed;

        /// <summary>The object that holds the name: a component shares its GameObject's.</summary>
        internal virtual Object NameHolder { get { return this; } }

        public string name
        {
            get { return NameHolder.m_Name; }
            set { NameHolder.m_Name = value; }
        }

        public int GetInstanceID()
        {
            return m_InstanceID;
        }

        public override string ToString()
        {
            return name + " (" + GetType().FullName + ")";
        }

        public override bool Equals(object other)
        {
            return other is Object o ? this == o : other is null && m_Destroyed;
        }

        public override int GetHashCode()
        {
            return m_InstanceID;
        }

        public static implicit operator bool(Object exists)
        {
            return exists is not null && !exists.m_Destroyed;
        }

        public static bool operator ==(Object x, Object y)
        {
            if (x is null)
            {
                return y is null || y.m_Destroyed;
            }
            if (y is null)
            {
                return x.m_Destroyed;
            }
            return ReferenceEquals(x, y);
        }

        public static bool operator !=(Object x, Object y)
        {
            return !(x == y);
        }

        public static Object Instantiate(Object original)
        {
            return Instantiate<Object>(original);
        }

        public static Object Instantiate(Object original, Transform parent)
        {
            return Instantiate<Object>(original, parent, false);
        }

        public static Object Instantiate(Object original, Transform parent, bool instantiateInWorldSpace)
        {
            return Instantiate<Object>(original, parent, instantiateInWorldSpace);
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            return (T)Copier.Instantiate(original, null, true);
        }

        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            return Instantiate(original, parent, false);
        }

        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object
        {
            return (T)Copier.Instantiate(original, parent, worldPositionStays);
        }

        /// <summary>Copy for objects that are neither GameObjects nor components: same fields, new identity.</summary>
        internal Object CloneAsset()
        {
            Object copy = (Object)MemberwiseClone();
            copy.m_InstanceID = ++s_NextId;
            return copy;
        }

        public static void Destroy(Object obj, float t = 0f)
        {
            if (obj)
            {
                EngineHost.pendingDestroy.Add((obj, Time.s_Time + t));
            }
        }

        public static void DestroyImmediate(Object obj)
        {
            EngineHost.DestroyNow(obj);
        }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            if (go && go.transform.parent == null)
            {
                go.m_DontDestroyOnLoad = true;
            }
            else if (go)
            {
                Debug.LogWarning("DontDestroyOnLoad only works for root GameObjects or components on root GameObjects.");
            }
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            T[] found = FindObjectsOfType<T>();
            return found.Length > 0 ? found[0] : null;
        }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            List<T> found = new List<T>();
            foreach (GameObject go in EngineHost.objects)
            {
                if (go.activeInHierarchy)
                {
                    if (go is T g)
                    {
                        found.Add(g);
                    }
                    foreach (Component c in go.m_Components)
                    {
                        if (c is T t)
                        {
                            found.Add(t);
                        }
                    }
                }
            }
            return found.ToArray();
        }
    }

    public class UnityException : Exception
    {
        public UnityException()
        {
        }

        public UnityException(string message) : base(message)
        {
        }
    }
}
