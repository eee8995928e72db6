// Stand-in for UnityEngine.Events: UnityAction delegates and UnityEvent with runtime listeners.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);
    public delegate void UnityAction<T0, T1, T2>(T0 arg0, T1 arg1, T2 arg2);

    [Serializable]
    public abstract class UnityEventBase
    {
        // A listener on a Unity Object keeps that object in a serialized field, so Instantiate points it at the copy, as it does for Unity's persistent calls.
        [Serializable]
        private class Call
        {
            [SerializeField] public Object target;
            [SerializeField] public Delegate method;

            public Delegate Bound()
            {
                if (target is not null && !ReferenceEquals(target, method.Target))
                {
                    method = Delegate.CreateDelegate(method.GetType(), target, method.Method);
                }
                return method;
            }
        }

        /// <summary>
        /// Listeners added at runtime are kept in this serialized list, so Instantiate carries them
        /// to the copy; in Unity, AddListener calls are not serialized, and a clone's event starts
        /// without them.
        /// </summary>
        [SerializeField] private List<Call> m_Calls = new List<Call>();

        protected void AddCall(Delegate _call)
        {
            if (_call != null)
            {
                m_Calls.Add(new Call { target = _call.Target as Object, method = _call });
            }
        }

        protected void RemoveCall(Delegate _call)
        {
            m_Calls.RemoveAll(c => c.Bound().Equals(_call));
        }

        protected List<T> Calls<T>() where T : Delegate
        {
            List<T> calls = new List<T>(m_Calls.Count);
            foreach (Call call in m_Calls)
            {
                calls.Add((T)call.Bound());
            }
            return calls;
        }

        public void RemoveAllListeners()
        {
            m_Calls.Clear();
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) { AddCall(call); }
        public void RemoveListener(UnityAction call) { RemoveCall(call); }

        public void Invoke()
        {
            foreach (UnityAction call in Calls<UnityAction>())
            {
                call();
            }
        }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) { AddCall(call); }
        public void RemoveListener(UnityAction<T0> call) { RemoveCall(call); }

        public void Invoke(T0 arg0)
        {
            foreach (UnityAction<T0> call in Calls<UnityAction<T0>>())
            {
                call(arg0);
            }
        }
    }

    [Serializable]
    public class UnityEvent<T0, T1> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1> call) { AddCall(call); }
        public void RemoveListener(UnityAction<T0, T1> call) { RemoveCall(call); }

        public void Invoke(T0 arg0, T1 arg1)
        {
            foreach (UnityAction<T0, T1> call in Calls<UnityAction<T0, T1>>())
            {
                call(arg0, arg1);
            }
        }
    }
}
