// Stand-in for UnityEngine.PlayerPrefs (a file the host names), Resources, TextAsset and SceneManagement.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Serialization;
using StandIn;

namespace UnityEngine
{
    public class PlayerPrefs
    {
        internal sealed class Store
        {
            public Dictionary<string, int> ints { get; set; } = new Dictionary<string, int>();
            public Dictionary<string, float> floats { get; set; } = new Dictionary<string, float>();
            public Dictionary<string, string> strings { get; set; } = new Dictionary<string, string>();
        }

        static readonly JsonSerializerOptions s_Options = new JsonSerializerOptions { NumberHandling = JsonNumberHandling.AllowNamedFloatingPointLiterals };
        internal static Store s_Store;
        static string s_File;

        /// <summary>Loaded from EngineHost.PlayerPrefsFile on first use, and again when the host names another file.</summary>
        static Store Data
        {
            get
            {
                string file = EngineHost.PlayerPrefsFile;
                if (s_Store == null || s_File != file)
                {
                    s_File = file;
                    // Unity keeps these values in the platform's own preference store, such as the
                    // registry on Windows or a plist on macOS; this stub reads them from a JSON
                    // file the host names, and while no file is named they live only in memory.
                    s_Store = file != null && File.Exists(file) ? JsonSerializer.Deserialize<Store>(File.ReadAllText(file), s_Options) : new Store();
                }
                return s_Store;
            }
        }

        public static int GetInt(string key, int defaultValue = 0) { return Data.ints.TryGetValue(key, out int v) ? v : defaultValue; }
        public static float GetFloat(string key, float defaultValue = 0f) { return Data.floats.TryGetValue(key, out float v) ? v : defaultValue; }
        public static string GetString(string key, string defaultValue = "") { return Data.strings.TryGetValue(key, out string v) ? v : defaultValue; }

        public static void SetInt(string key, int value)
        {
            DeleteKey(key);
            Data.ints[key] = value;
        }

        public static void SetFloat(string key, float value)
        {
            DeleteKey(key);
            Data.floats[key] = value;
        }

        public static void SetString(string key, string value)
        {
            DeleteKey(key);
            Data.strings[key] = value;
        }

        public static bool HasKey(string key)
        {
            return Data.ints.ContainsKey(key) || Data.floats.ContainsKey(key) || Data.strings.ContainsKey(key);
        }

        public static void DeleteKey(string key)
        {
            Data.ints.Remove(key);
            Data.floats.Remove(key);
            Data.strings.Remove(key);
        }

        public static void DeleteAll()
        {
            s_Store = new Store();
            s_File = EngineHost.PlayerPrefsFile;
        }

        public static void Save()
        {
            // With no file named by the host this does nothing, so values set since start are lost
            // when the program ends, where Unity writes them to its store.
            if (EngineHost.PlayerPrefsFile != null)
            {
                string json = JsonSerializer.Serialize(Data, s_Options);
                Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(EngineHost.PlayerPrefsFile)));
                File.WriteAllText(EngineHost.PlayerPrefsFile, json);
            }
        }
    }

    public class TextAsset : Object
    {
        readonly byte[] m_Bytes;

        public TextAsset(string text)
        {
            this.text = text;
            m_Bytes = System.Text.Encoding.UTF8.GetBytes(text);
        }

        internal TextAsset(string name, string file)
        {
            this.name = name;
            text = File.ReadAllText(file);
            m_Bytes = File.ReadAllBytes(file);
        }

        public string text { get; }
        public byte[] bytes { get { return m_Bytes; } }

        public override string ToString()
        {
            return text;
        }
    }

    public class Resources
    {
        internal static readonly Dictionary<string, TextAsset> s_Loaded = new Dictionary<string, TextAsset>();

        public static Object Load(string path)
        {
            return Load<Object>(path);
        }

        /// <summary>A prefab the host registered at that path, else a TextAsset from Resources/&lt;path&gt;.&lt;extension&gt; beside the program, else null.</summary>
        public static T Load<T>(string path) where T : Object
        {
            if (EngineHost.prefabs.TryGetValue(path, out Object found))
            {
                return found is GameObject go && typeof(Component).IsAssignableFrom(typeof(T)) ? go.GetComponent(typeof(T)) as T : found as T;
            }
            // Types that TextAsset cannot be cast to give null here unless the host registered
            // them, where Unity loads textures, audio, materials and other assets from any
            // Resources folder.
            if (!typeof(T).IsAssignableFrom(typeof(TextAsset)))
            {
                return null;
            }
            if (!s_Loaded.TryGetValue(path, out TextAsset asset))
            {
                string dir = Path.Combine(AppContext.BaseDirectory, "Resources", Path.GetDirectoryName(path));
                string name = Path.GetFileName(path);
                string file = Directory.Exists(dir) ? Directory.GetFiles(dir, name + ".*").OrderBy(f => f).FirstOrDefault() : null;
                if (file == null)
                {
                    return null;
                }
                s_Loaded[path] = asset = new TextAsset(name, file);
            }
            return asset as T;
        }

        /// <summary>
        /// Does nothing in this stub, and TextAssets cached in s_Loaded stay loaded; Unity frees
        /// assets nothing references any more and returns an AsyncOperation for that work.
        /// </summary>
        public static void UnloadUnusedAssets()
        {
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public int buildIndex { get; internal set; }
    }

    public class SceneManager
    {
        static int s_BuildIndex;

        public static Scene GetActiveScene()
        {
            return new Scene { buildIndex = s_BuildIndex };
        }

        /// <summary>At the end of this frame every object but DontDestroyOnLoad ones is destroyed and EngineHost.SceneBuilder builds the scene again.</summary>
        public static void LoadScene(int sceneBuildIndex)
        {
            // The index changes at once, so GetActiveScene reports the new scene straight after
            // this call, while in Unity the active scene stays the old one until the load happens
            // in the next frame.
            s_BuildIndex = sceneBuildIndex;
            EngineHost.sceneLoadPending = true;
        }
    }
}
