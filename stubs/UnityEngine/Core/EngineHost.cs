// Host-only part of the engine stand-in: the frame loop, messages by name, input feeding, prefabs, a fresh start.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using Object = UnityEngine.Object;

namespace StandIn
{
    public static partial class EngineHost
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Component> components = new List<Component>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<(Object obj, double time)> pendingDestroy = new List<(Object, double)>();
        internal static readonly Dictionary<string, Object> prefabs = new Dictionary<string, Object>();
        internal static bool sceneLoadPending;
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

        /// <summary>Seconds per frame: Time.unscaledDeltaTime of every frame.</summary>
        public static float FrameTime { get; set; } = 1f / 30f;

        /// <summary>The file PlayerPrefs loads from and writes to on Save; null keeps them in memory only.</summary>
        public static string PlayerPrefsFile { get; set; }

        /// <summary>Builds the scene again after SceneManager.LoadScene has cleared it.</summary>
        public static Action SceneBuilder { get; set; }

        /// <summary>Debug.LogError, LogException and failed asserts since Reset.</summary>
        public static readonly List<string> Errors = new List<string>();

        /// <summary>Every Application.OpenURL since Reset.</summary>
        public static readonly List<string> OpenedUrls = new List<string>();

        /// <summary>Destroys every object (without messages) and clears time, input, pending work, prefabs and loaded PlayerPrefs.</summary>
        public static void Reset()
        {
            foreach (Component c in components)
            {
                c.m_Destroyed = true;
            }
            foreach (GameObject go in objects)
            {
                go.m_Destroyed = true;
            }
            objects.Clear();
            components.Clear();
            coroutines.Clear();
            pendingDestroy.Clear();
            prefabs.Clear();
            Resources.s_Loaded.Clear();
            sceneLoadPending = false;
            Errors.Clear();
            OpenedUrls.Clear();
            Time.s_Time = Time.s_Unscaled = Time.s_Fixed = 0d;
            Time.s_DeltaTime = Time.unscaledDeltaTime = 0f;
            Time.frameCount = 0;
            Time.timeScale = 1f;
            Time.fixedDeltaTime = 0.02f;
            Input.Clear();
            Screen.width = 1080;
            Screen.height = 1920;
            PlayerPrefs.s_Store = null;
            ResetPurchasing();
            ResetUpsight();
        }

        /// <summary>One frame: Start, fixed steps (physics, FixedUpdate), Update, coroutines, animation events, LateUpdate, end of frame.</summary>
        public static void Step()
        {
            DestroyDue();
            Time.frameCount++;
            Time.unscaledDeltaTime = FrameTime;
            Time.s_DeltaTime = FrameTime * Time.timeScale;
            Time.s_Time += Time.s_DeltaTime;
            Time.s_Unscaled += FrameTime;
            Input.NextFrame();

            foreach (Component c in components.ToArray())
            {
                if (!c.m_Started && c.m_Awoken && IsLive(c))
                {
                    c.m_Started = true;
                    Send(c, "Start", null);
                }
            }
            while (Time.s_Fixed + Time.fixedDeltaTime <= Time.s_Time + 1e-6)
            {
                Time.s_Fixed += Time.fixedDeltaTime;
                Time.s_InFixedStep = true;
                Physics.Step(Time.fixedDeltaTime);
                SendToStarted("FixedUpdate");
                Time.s_InFixedStep = false;
            }
            SendToStarted("Update");
            foreach (Coroutine c in coroutines.ToArray())
            {
                if (!c.m_Done && c.Ready)
                {
                    c.Advance();
                }
            }
            Animator.DispatchPendingEvents();
            SendToStarted("LateUpdate");

            foreach (Coroutine c in coroutines.ToArray())
            {
                if (!c.m_Done && c.m_AtEndOfFrame)
                {
                    c.Advance();
                }
            }
            coroutines.RemoveAll(c => c.m_Done);
            DestroyDue();
            if (sceneLoadPending)
            {
                sceneLoadPending = false;
                foreach (GameObject go in objects.ToArray())
                {
                    if (go.transform.m_Parent is null && !go.m_DontDestroyOnLoad && !go.m_IsAsset)
                    {
                        DestroyNow(go);
                    }
                }
                SceneBuilder?.Invoke();
            }
        }

        /// <summary>Destroys what Destroy asked for and is due; host code between frames counts as the end of the frame before.</summary>
        static void DestroyDue()
        {
            var due = pendingDestroy.FindAll(p => p.time <= Time.s_Time);
            pendingDestroy.RemoveAll(p => p.time <= Time.s_Time);
            foreach ((Object obj, double _) in due)
            {
                DestroyNow(obj);
            }
        }

        public static void Frames(int n)
        {
            for (int i = 0; i < n; i++)
            {
                Step();
            }
        }

        /// <summary>Runs frames until <paramref name="s"/> seconds of game time have passed (real time while timeScale is 0).</summary>
        public static void Seconds(float s)
        {
            double passed = 0d;
            while (passed < s - FrameTime * 1e-3)
            {
                Step();
                passed += Time.timeScale > 0f ? Time.s_DeltaTime : FrameTime;
            }
        }

        /// <summary>Mouse button 0, which is also the one touch, held down at <paramref name="position"/> or released there.</summary>
        public static void Pointer(Vector2 position, bool down)
        {
            Input.s_PendingMouse = position;
            Input.s_Pending = down ? new List<Vector2> { position } : new List<Vector2>();
        }

        /// <summary>The fingers on the screen from the next frame; none releases them.</summary>
        public static void Touches(params Vector2[] positions)
        {
            Input.s_Pending = new List<Vector2>(positions);
            if (positions.Length > 0)
            {
                Input.s_PendingMouse = positions[0];
            }
        }

        /// <summary>GetKeyDown(key) is true for the next frame.</summary>
        public static void Key(KeyCode key)
        {
            Input.s_PendingKeys.Add(key);
        }

        /// <summary>Resources.Load(path) gives this object (a component stands for its GameObject), which becomes a prefab asset.</summary>
        public static void RegisterPrefab(string path, Object prefab)
        {
            GameObject go = prefab as GameObject ?? (prefab as Component)?.gameObject;
            if (go is not null)
            {
                bool wasActive = go.activeInHierarchy;
                go.m_IsAsset = true;
                ActiveChanged(go, wasActive);
                prefab = go;
            }
            prefabs[path] = prefab;
        }

        /// <summary>A new GameObject that is a prefab asset: active, but outside the scene, so nothing added under it wakes; Instantiate makes live copies.</summary>
        public static GameObject NewPrefab(string name)
        {
            return new GameObject(name, typeof(Transform), true);
        }

        /// <summary>Sends a message (e.g. OnApplicationPause with true) to every component on an active object.</summary>
        public static void SendToAll(string message, object arg = null)
        {
            foreach (Component c in components.ToArray())
            {
                if (!c.m_Destroyed && c.gameObject.activeInHierarchy)
                {
                    Send(c, message, arg);
                }
            }
        }

        /// <summary>Quitting: OnApplicationQuit to every active object, then PlayerPrefs written, as Unity does.</summary>
        public static void Quit()
        {
            SendToAll("OnApplicationQuit");
            PlayerPrefs.Save();
        }

        static bool IsLive(Component c)
        {
            return !c.m_Destroyed && c.gameObject.activeInHierarchy && (c is not Behaviour b || b.m_Enabled);
        }

        static void SendToStarted(string message)
        {
            foreach (Component c in components.ToArray())
            {
                if (c.m_Started && IsLive(c))
                {
                    Send(c, message, null);
                }
            }
        }

        /// <summary>Calls the method of that name (any access, no parameter or one) if the component has it; an IEnumerator result runs as a coroutine.</summary>
        internal static bool Send(Component c, string message, object arg)
        {
            MethodInfo m = FindMethod(c.GetType(), message);
            if (m == null)
            {
                return false;
            }
            try
            {
                object result = m.Invoke(c, m.GetParameters().Length == 0 ? null : new[] { arg });
                if (result is IEnumerator routine && c is MonoBehaviour mb)
                {
                    mb.StartCoroutine(routine);
                }
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
            }
            return true;
        }

        static MethodInfo FindMethod(Type type, string name)
        {
            if (!methods.TryGetValue((type, name), out MethodInfo found))
            {
                for (Type t = type; found == null && t != typeof(Component) && t != null; t = t.BaseType)
                {
                    foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        int n = m.GetParameters().Length;
                        if (m.Name == name && n <= 1 && !m.ContainsGenericParameters && (found == null || n == 1))
                        {
                            found = m;
                        }
                    }
                }
                methods[(type, name)] = found;
            }
            return found;
        }

        /// <summary>Awake (once) and OnEnable for a component on an object that is active in the hierarchy.</summary>
        internal static void Wake(Component c)
        {
            if (!c.m_Awoken)
            {
                c.m_Awoken = true;
                Send(c, "Awake", null);
            }
            if (c is Behaviour b && b.m_Enabled && IsLive(c) && !b.m_EnableSent)
            {
                b.m_EnableSent = true;
                Send(c, "OnEnable", null);
            }
        }

        /// <summary>Sends the activation messages to a subtree whose activeInHierarchy has changed from <paramref name="wasActive"/>.</summary>
        internal static void ActiveChanged(GameObject go, bool wasActive)
        {
            bool active = go.activeInHierarchy;
            if (active != wasActive)
            {
                Spread(go, active);
            }
        }

        static void Spread(GameObject go, bool active)
        {
            foreach (Component c in go.m_Components.ToArray())
            {
                if (c.m_Destroyed || (active && !go.activeInHierarchy))
                {
                    continue;
                }
                if (active)
                {
                    Wake(c);
                }
                else if (c.m_Awoken)
                {
                    if (c is Behaviour b && b.m_EnableSent)
                    {
                        b.m_EnableSent = false;
                        Send(c, "OnDisable", null);
                    }
                    if (c is MonoBehaviour mb)
                    {
                        mb.StopAllCoroutines();
                    }
                }
            }
            foreach (Transform child in go.transform.m_Children.ToArray())
            {
                if (child.gameObject.m_ActiveSelf)
                {
                    Spread(child.gameObject, active);
                }
            }
        }

        /// <summary>Destroys at once: OnDisable (if live) and OnDestroy (if awoken), for a GameObject its children and components too.</summary>
        internal static void DestroyNow(Object obj)
        {
            if (!obj)
            {
                return;
            }
            if (obj is GameObject go)
            {
                if (go.activeInHierarchy)
                {
                    Spread(go, false);
                }
                go.transform.m_Parent?.m_Children.Remove(go.transform);
                DestroyTree(go);
            }
            else if (obj is Transform t)
            {
                Debug.LogError("Destroying the transform component is not allowed: destroy its GameObject " + t.name);
            }
            else if (obj is Component c)
            {
                if (IsLive(c) && c.m_Awoken && c is Behaviour)
                {
                    Send(c, "OnDisable", null);
                }
                DestroyComponent(c);
                c.gameObject.m_Components.Remove(c);
            }
            else
            {
                obj.m_Destroyed = true;
            }
        }

        static void DestroyTree(GameObject go)
        {
            foreach (Transform child in go.transform.m_Children.ToArray())
            {
                DestroyTree(child.gameObject);
            }
            foreach (Component c in go.m_Components.ToArray())
            {
                DestroyComponent(c);
            }
            go.m_Destroyed = true;
            objects.Remove(go);
        }

        static void DestroyComponent(Component c)
        {
            if (c is MonoBehaviour mb)
            {
                mb.StopAllCoroutines();
            }
            if (c.m_Awoken)
            {
                Send(c, "OnDestroy", null);
            }
            c.m_Destroyed = true;
            components.Remove(c);
        }
    }
}
