// Stand-in for UnityEngine.Component, Behaviour, MonoBehaviour and the coroutine yield instructions.
using System;
using System.Collections;
using System.Collections.Generic;
using StandIn;

namespace UnityEngine
{
    public class Component : Object
    {
        internal GameObject m_GameObject;
        internal bool m_Awoken;
        internal bool m_Started;

        internal override Object NameHolder { get { return m_GameObject; } }

        public GameObject gameObject { get { return m_GameObject; } }

        public Transform transform { get { return m_GameObject.transform; } }

        public string tag
        {
            get { return m_GameObject.tag; }
            set { m_GameObject.tag = value; }
        }

        public bool CompareTag(string tag) { return m_GameObject.CompareTag(tag); }

        public Component GetComponent(Type type) { return m_GameObject.GetComponent(type); }

        public T GetComponent<T>() { return m_GameObject.GetComponent<T>(); }

        public T[] GetComponents<T>() { return m_GameObject.GetComponents<T>(); }

        public T GetComponentInChildren<T>(bool includeInactive = false) { return m_GameObject.GetComponentInChildren<T>(includeInactive); }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return m_GameObject.GetComponentsInChildren<T>(includeInactive); }

        public T GetComponentInParent<T>() { return m_GameObject.GetComponentInParent<T>(); }

        public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            m_GameObject.SendMessage(methodName, value, options);
        }
    }

    public class Behaviour : Component
    {
        internal bool m_Enabled = true;
        internal bool m_EnableSent;

        public bool enabled
        {
            get { return m_Enabled; }
            set
            {
                if (m_Enabled != value)
                {
                    m_Enabled = value;
                    if (m_Awoken && gameObject.activeInHierarchy)
                    {
                        m_EnableSent = value;
                        EngineHost.Send(this, value ? "OnEnable" : "OnDisable", null);
                    }
                }
            }
        }

        public bool isActiveAndEnabled { get { return m_Enabled && gameObject.activeInHierarchy; } }
    }

    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (!gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            Coroutine c = new Coroutine(this, routine);
            EngineHost.coroutines.Add(c);
            c.Advance();
            return c;
        }

        public void StopCoroutine(Coroutine routine)
        {
            if (routine != null)
            {
                routine.m_Done = true;
            }
        }

        public void StopAllCoroutines()
        {
            foreach (Coroutine c in EngineHost.coroutines)
            {
                if (c.m_Owner == this)
                {
                    c.m_Done = true;
                }
            }
        }
    }

    public class YieldInstruction
    {
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float m_Seconds;

        public WaitForSeconds(float seconds) { m_Seconds = seconds; }
    }

    public sealed class WaitForSecondsRealtime : YieldInstruction
    {
        internal readonly float m_Seconds;

        public WaitForSecondsRealtime(float time) { m_Seconds = time; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    /// <summary>A running coroutine: a stack of enumerators (nested ones on top) and what it waits for.</summary>
    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour m_Owner;
        readonly Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
        internal bool m_Done;
        int m_ResumeFrame;
        double m_ResumeTime;
        double m_ResumeRealtime;
        internal bool m_AtEndOfFrame;
        Coroutine m_WaitFor;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            m_Owner = owner;
            m_Stack.Push(routine);
        }

        /// <summary>Whether the coroutine can run again now, in the coroutine phase of the frame.</summary>
        internal bool Ready
        {
            get
            {
                return !m_AtEndOfFrame && Time.frameCount >= m_ResumeFrame && Time.s_Time >= m_ResumeTime
                    && Time.s_Unscaled >= m_ResumeRealtime && (m_WaitFor == null || m_WaitFor.m_Done);
            }
        }

        /// <summary>Runs the routine to its next yield and records what that yield waits for.</summary>
        internal void Advance()
        {
            m_AtEndOfFrame = false;
            m_WaitFor = null;
            m_ResumeTime = m_ResumeRealtime = double.MinValue;
            while (!m_Done)
            {
                IEnumerator top = m_Stack.Peek();
                bool more;
                try
                {
                    more = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    more = false;
                    m_Stack.Clear();
                }
                if (!more)
                {
                    if (m_Stack.Count > 0)
                    {
                        m_Stack.Pop();
                    }
                    m_Done = m_Stack.Count == 0;
                    continue;
                }
                m_ResumeFrame = Time.frameCount + 1;
                // Any other yielded value resumes on the next frame. In Unity that holds for null
                // and plain objects, but an AsyncOperation waits until it is done.
                switch (top.Current)
                {
                    case IEnumerator nested:
                        m_Stack.Push(nested);
                        continue;
                    case WaitForSeconds w:
                        m_ResumeTime = Time.s_Time + w.m_Seconds;
                        break;
                    case WaitForSecondsRealtime w:
                        m_ResumeRealtime = Time.s_Unscaled + w.m_Seconds;
                        break;
                    case WaitForEndOfFrame:
                        m_AtEndOfFrame = true;
                        break;
                    case Coroutine other:
                        m_WaitFor = other;
                        break;
                }
                return;
            }
        }
    }
}
