// Stand-in for UnityEngine.Time, Input (Touch, TouchPhase, KeyCode), Screen, Application and Debug, driven by StandIn.EngineHost.
using System;
using System.Collections.Generic;
using StandIn;

namespace UnityEngine
{
    public class Time
    {
        internal static double s_Time, s_Unscaled, s_Fixed;
        internal static float s_DeltaTime;
        internal static bool s_InFixedStep;

        /// <summary>Inside FixedUpdate the fixed step, as in Unity.</summary>
        public static float deltaTime { get { return s_InFixedStep ? fixedDeltaTime : s_DeltaTime; } }
        public static float unscaledDeltaTime { get; internal set; }
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float timeScale { get; set; } = 1f;
        public static float time { get { return (float)(s_InFixedStep ? s_Fixed : s_Time); } }
        public static float unscaledTime { get { return (float)s_Unscaled; } }
        public static float fixedTime { get { return (float)s_Fixed; } }
        /// <summary>
        /// This returns the same frame-start value as unscaledTime in this stub; Unity's
        /// realtimeSinceStartup is read from the clock and keeps advancing within a frame.
        /// </summary>
        public static float realtimeSinceStartup { get { return (float)s_Unscaled; } }
        public static int frameCount { get; internal set; }
    }

    public enum TouchPhase
    {
        Began = 0,
        Moved = 1,
        Stationary = 2,
        Ended = 3,
        Canceled = 4
    }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 deltaPosition { get; set; }
        public TouchPhase phase { get; set; }
    }

    // Unity's numbers for the keys a host may press.
    public enum KeyCode
    {
        None = 0,
        Backspace = 8,
        Return = 13,
        Escape = 27,
        Space = 32,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        UpArrow = 273, DownArrow, RightArrow, LeftArrow
    }

    /// <summary>The frame's input, taken from what the host fed since the last frame.</summary>
    public class Input
    {
        internal static List<Vector2> s_Pending = new List<Vector2>();
        internal static Vector2 s_PendingMouse;
        internal static HashSet<KeyCode> s_PendingKeys = new HashSet<KeyCode>();
        static List<Vector2> s_Held = new List<Vector2>();
        static Touch[] s_Touches = new Touch[0];
        static HashSet<KeyCode> s_Keys = new HashSet<KeyCode>();
        static bool s_Down, s_Up;
        static Vector3 s_Mouse;

        public static Vector3 mousePosition { get { return s_Mouse; } }
        public static int touchCount { get { return s_Touches.Length; } }

        public static Touch GetTouch(int index) { return s_Touches[index]; }
        /// <summary>
        /// Any held touch counts as button 0, and other buttons always read false here, while Unity
        /// also reports the right and middle mouse buttons.
        /// </summary>
        public static bool GetMouseButton(int button) { return button == 0 && s_Held.Count > 0; }
        public static bool GetMouseButtonDown(int button) { return button == 0 && s_Down; }
        public static bool GetMouseButtonUp(int button) { return button == 0 && s_Up; }
        public static bool GetKeyDown(KeyCode key) { return s_Keys.Contains(key); }

        /// <summary>Touch phases from the fingers held last frame to those fed now; a lifted finger is Ended for one frame.</summary>
        internal static void NextFrame()
        {
            List<Touch> touches = new List<Touch>();
            for (int i = 0; i < Math.Max(s_Pending.Count, s_Held.Count); i++)
            {
                bool held = i < s_Held.Count, now = i < s_Pending.Count;
                Vector2 at = now ? s_Pending[i] : s_Held[i];
                Vector2 delta = held ? at - s_Held[i] : Vector2.zero;
                TouchPhase phase = !held ? TouchPhase.Began : !now ? TouchPhase.Ended : delta == Vector2.zero ? TouchPhase.Stationary : TouchPhase.Moved;
                touches.Add(new Touch { fingerId = i, position = at, deltaPosition = delta, phase = phase });
            }
            s_Touches = touches.ToArray();
            s_Down = s_Held.Count == 0 && s_Pending.Count > 0;
            s_Up = s_Held.Count > 0 && s_Pending.Count == 0;
            s_Held = new List<Vector2>(s_Pending);
            s_Mouse = s_PendingMouse;
            s_Keys = s_PendingKeys;
            s_PendingKeys = new HashSet<KeyCode>();
        }

        internal static void Clear()
        {
            s_Pending = new List<Vector2>();
            s_PendingKeys = new HashSet<KeyCode>();
            s_PendingMouse = Vector2.zero;
            NextFrame();
        }
    }

    public struct Resolution
    {
        public int width { get; set; }
        public int height { get; set; }
        public int refreshRate { get; set; }

        public override string ToString()
        {
            return width + " x " + height + " @ " + refreshRate + "Hz";
        }
    }

    public class Screen
    {
        public static int width { get; internal set; } = 1080;
        public static int height { get; internal set; } = 1920;
        /// <summary>
        /// The value is fixed here, whereas Unity reports the device's DPI, or 0 when it cannot
        /// tell.
        /// </summary>
        public static float dpi { get { return 320f; } }
        public static Resolution currentResolution { get { return new Resolution { width = width, height = height, refreshRate = 60 }; } }

        /// <summary>
        /// fullscreen and preferredRefreshRate are ignored here, and currentResolution keeps
        /// reporting 60Hz whatever is asked for.
        /// </summary>
        public static void SetResolution(int width, int height, bool fullscreen, int preferredRefreshRate)
        {
            Screen.width = width;
            Screen.height = height;
        }
    }

    public enum RuntimePlatform
    {
        OSXPlayer = 1,
        IPhonePlayer = 8,
        Android = 11,
        LinuxPlayer = 13,
        WSAPlayerX86 = 18,
        WSAPlayerX64 = 19,
        WSAPlayerARM = 20,
        tvOS = 31
    }

    public enum SystemLanguage
    {
        English = 10
    }

    public class Application
    {
        public static bool isPlaying { get { return true; } }
        public static bool isEditor { get { return false; } }
        /// <summary>The game is a mobile game: it runs as on Android.</summary>
        public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }
        public static SystemLanguage systemLanguage { get { return SystemLanguage.English; } }
        public static string identifier { get; internal set; } = "com.standin.game";
        public static int targetFrameRate { get; set; } = -1;

        public static void OpenURL(string url)
        {
            EngineHost.OpenedUrls.Add(url);
        }
    }

    public class Debug
    {
        public static bool isDebugBuild { get { return true; } }

        public static void Log(object message) { Console.Out.WriteLine(message); }
        public static void Log(object message, Object context) { Log(message); }
        public static void LogFormat(string format, params object[] args) { Log(string.Format(format, args)); }
        public static void LogWarning(object message) { Console.Error.WriteLine(message); }
        public static void LogWarning(object message, Object context) { LogWarning(message); }

        public static void LogError(object message)
        {
            EngineHost.Errors.Add(message?.ToString());
            Console.Error.WriteLine(message);
        }

        public static void LogError(object message, Object context) { LogError(message); }
        public static void LogException(Exception exception) { LogError(exception); }

        public static void Assert(bool condition, object message = null)
        {
            if (!condition)
            {
                LogError("Assertion failed" + (message == null ? "" : ": " + message));
            }
        }

        /// <summary>
        /// Both draw nothing here; Unity draws the line in the Scene view.
        /// </summary>
        public static void DrawLine(Vector3 start, Vector3 end, Color color = default, float duration = 0f) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color = default, float duration = 0f) { }
    }
}
