// Stand-in for UnityEngine.Animator: it keeps parameters and the current state, and sends the animation events that the host gives it.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class RuntimeAnimatorController : Object
    {
    }

    public struct AnimatorStateInfo
    {
        internal string m_Name;

        public bool IsName(string name)
        {
            return m_Name != null && (name == m_Name || name == "Base Layer." + m_Name);
        }
    }

    public class Animator : Behaviour
    {
        // The events Unity's clips would hold: a trigger or state name and the methods sent when it fires. Serialized, so a copy keeps them.
        [Serializable]
        internal class EventEntry
        {
            public string key;
            public string[] methods;
        }

        private struct Pending
        {
            public Animator animator;
            public string key;
            public int frame;
        }

        private static readonly List<Pending> s_Pending = new List<Pending>();

        [SerializeField] private RuntimeAnimatorController m_Controller;
        [SerializeField] internal List<EventEntry> m_Events = new List<EventEntry>();
        [SerializeField] internal string m_DefaultState;
        private readonly Dictionary<string, float> m_Floats = new Dictionary<string, float>();
        private readonly Dictionary<string, int> m_Ints = new Dictionary<string, int>();
        private readonly Dictionary<string, bool> m_Bools = new Dictionary<string, bool>();
        private string m_State;
        private float m_Speed = 1f;

        public RuntimeAnimatorController runtimeAnimatorController
        {
            get { return m_Controller; }
            set { m_Controller = value; }
        }

        public float speed
        {
            get { return m_Speed; }
            set { m_Speed = value; }
        }

        public void SetFloat(string name, float value) { m_Floats[name] = value; }
        public float GetFloat(string name) { return m_Floats.TryGetValue(name, out float v) ? v : 0f; }
        public void SetInteger(string name, int value) { m_Ints[name] = value; }
        public int GetInteger(string name) { return m_Ints.TryGetValue(name, out int v) ? v : 0; }
        public void SetBool(string name, bool value) { m_Bools[name] = value; }
        public bool GetBool(string name) { return m_Bools.TryGetValue(name, out bool v) && v; }

        public void SetTrigger(string name)
        {
            Enter(name);
        }

        /// <summary>A trigger reset before the animator's update never fires: its events are dropped.</summary>
        public void ResetTrigger(string name)
        {
            s_Pending.RemoveAll(p => p.animator == this && p.key.Split(' ')[0] == name);
        }

        public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity)
        {
            Enter(stateName);
        }

        /// <summary>Each time the animator is enabled it starts again from its controller's default state.</summary>
        private void OnEnable()
        {
            if (!string.IsNullOrEmpty(m_DefaultState))
            {
                Enter(m_DefaultState);
            }
        }

        public void Rebind()
        {
            m_Floats.Clear();
            m_Ints.Clear();
            m_Bools.Clear();
            m_State = null;
            s_Pending.RemoveAll(p => p.animator == this);
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            return new AnimatorStateInfo { m_Name = m_State };
        }

        private void Enter(string name)
        {
            m_State = name;
            foreach (string key in new HashSet<string>(m_Events.ConvertAll(e => e.key)))
            {
                if (Fires(key, name))
                {
                    s_Pending.Add(new Pending { animator = this, key = key, frame = Time.frameCount });
                }
            }
        }

        /// <summary>A key is the trigger or state name, then any "Parameter=value" int conditions the transition to the clip has.</summary>
        private bool Fires(string key, string name)
        {
            string[] parts = key.Split(' ');
            for (int i = 1; i < parts.Length; i++)
            {
                string[] condition = parts[i].Split('=');
                if (GetInteger(condition[0]) != int.Parse(condition[1]))
                {
                    return false;
                }
            }
            return parts[0] == name;
        }

        /// <summary>Called once a frame by the frame loop: sends the events queued in an earlier frame to the animator's GameObject.</summary>
        internal static void DispatchPendingEvents()
        {
            List<Pending> due = s_Pending.FindAll(p => p.frame < Time.frameCount || p.animator == null);
            s_Pending.RemoveAll(p => p.frame < Time.frameCount || p.animator == null);
            foreach (Pending p in due)
            {
                if (p.animator == null || !p.animator.isActiveAndEnabled)
                {
                    continue;
                }
                foreach (EventEntry entry in p.animator.m_Events.FindAll(e => e.key == p.key))
                {
                    foreach (string method in entry.methods)
                    {
                        p.animator.gameObject.SendMessage(method, null, SendMessageOptions.DontRequireReceiver);
                    }
                }
            }
        }
    }
}
