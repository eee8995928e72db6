// Stand-in for UnityEngine.GameObject: activation, components ([RequireComponent] honoured) and messages.
using System;
using System.Collections.Generic;
using StandIn;

namespace UnityEngine
{
    /// <summary>
    /// Each GameObject keeps its components in a list whose first entry is always its transform,
    /// and it registers itself and each attached component in the host's lists. Added components
    /// wake only while the object is active in the hierarchy, and activation changes go to the
    /// host, which sends the messages. A type named by RequireComponent is added first when it is
    /// missing.
    /// </summary>
    public enum SendMessageOptions
    {
        RequireReceiver = 0,
        DontRequireReceiver = 1
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> m_Components = new List<Component>();
        internal bool m_ActiveSelf = true;
        /// <summary>A prefab made by the host: outside the scene, so nothing under it wakes.</summary>
        internal bool m_IsAsset;
        internal bool m_DontDestroyOnLoad;

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name) : this(name, typeof(Transform), false)
        {
        }

        public GameObject(string name, params Type[] components) : this(name)
        {
            foreach (Type t in components)
            {
                AddComponent(t);
            }
        }

        internal GameObject(string name, Type transformType, bool isAsset)
        {
            this.name = name;
            m_IsAsset = isAsset;
            Attach(transformType);
            EngineHost.objects.Add(this);
        }

        public Transform transform { get { return (Transform)m_Components[0]; } }

        public GameObject gameObject { get { return this; } }

        /// <summary>
        /// Any int is stored here, while Unity logs an error for a layer outside 0 to 31.
        /// </summary>
        public int layer { get; set; }

        /// <summary>
        /// Any string is accepted here, whereas Unity throws when a tag that is not defined in the
        /// tag manager is set.
        /// </summary>
        public string tag { get; set; } = "Untagged";

        public bool activeSelf { get { return m_ActiveSelf; } }

        public bool activeInHierarchy
        {
            get
            {
                Transform parent = transform.m_Parent;
                return m_ActiveSelf && !m_IsAsset && !m_Destroyed && (parent is null || parent.gameObject.activeInHierarchy);
            }
        }

        public void SetActive(bool value)
        {
            if (m_ActiveSelf != value)
            {
                bool was = activeInHierarchy;
                m_ActiveSelf = value;
                EngineHost.ActiveChanged(this, was);
            }
        }

        public bool CompareTag(string tag)
        {
            return this.tag == tag;
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type componentType)
        {
            if (typeof(Transform).IsAssignableFrom(componentType))
            {
                return ReplaceTransform(componentType);
            }
            foreach (RequireComponent require in componentType.GetCustomAttributes(typeof(RequireComponent), true))
            {
                foreach (Type needed in new[] { require.m_Type0, require.m_Type1, require.m_Type2 })
                {
                    if (needed != null && GetComponent(needed) is null)
                    {
                        AddComponent(needed);
                    }
                }
            }
            Component added = Attach(componentType);
            if (activeInHierarchy)
            {
                EngineHost.Wake(added);
            }
            return added;
        }

        /// <summary>Adds a component without any message.</summary>
        internal Component Attach(Type componentType)
        {
            Component c = (Component)Activator.CreateInstance(componentType, true);
            c.m_GameObject = this;
            m_Components.Add(c);
            EngineHost.components.Add(c);
            return c;
        }

        /// <summary>A RectTransform added to a GameObject takes the place of its Transform, as in Unity.</summary>
        Transform ReplaceTransform(Type transformType)
        {
            Transform old = transform;
            if (old.GetType() == transformType)
            {
                return old;
            }
            Transform t = (Transform)Activator.CreateInstance(transformType, true);
            t.m_GameObject = this;
            t.TakePlaceOf(old);
            m_Components[0] = t;
            EngineHost.components[EngineHost.components.IndexOf(old)] = t;
            old.m_Destroyed = true;
            return t;
        }

        public Component GetComponent(Type type)
        {
            foreach (Component c in m_Components)
            {
                if (type.IsInstanceOfType(c))
                {
                    return c;
                }
            }
            return null;
        }

        public T GetComponent<T>()
        {
            foreach (Component c in m_Components)
            {
                if (c is T t)
                {
                    return t;
                }
            }
            return default;
        }

        public T[] GetComponents<T>()
        {
            List<T> found = new List<T>();
            Collect(found, false, true);
            return found.ToArray();
        }

        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            T[] found = GetComponentsInChildren<T>(includeInactive);
            return found.Length > 0 ? found[0] : default;
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            List<T> found = new List<T>();
            Collect(found, includeInactive, false);
            return found.ToArray();
        }

        void Collect<T>(List<T> found, bool includeInactive, bool selfOnly)
        {
            if (!selfOnly && !includeInactive && !activeInHierarchy)
            {
                return;
            }
            foreach (Component c in m_Components)
            {
                if (c is T t)
                {
                    found.Add(t);
                }
            }
            if (!selfOnly)
            {
                foreach (Transform child in transform.m_Children)
                {
                    child.gameObject.Collect(found, includeInactive, false);
                }
            }
        }

        public T GetComponentInParent<T>()
        {
            for (Transform t = transform; t is not null; t = t.m_Parent)
            {
                T found = t.gameObject.GetComponent<T>();
                if (found != null && t.gameObject.activeInHierarchy)
                {
                    return found;
                }
            }
            return default;
        }

        public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            bool received = false;
            if (activeInHierarchy)
            {
                foreach (Component c in m_Components.ToArray())
                {
                    received |= EngineHost.Send(c, methodName, value);
                }
            }
            if (!received && options == SendMessageOptions.RequireReceiver)
            {
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
            }
        }
    }
}
