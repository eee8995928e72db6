/*
 * Buffers int, float and string values in static per-type dictionaries and writes them to
 * PlayerPrefs only in Flush. Reads check the buffer first and fall back to PlayerPrefs with the
 * caller's default. Unless forced, Flush does nothing until one particular FTUE screen has been
 * shown, so earlier values live only in memory until a later flush.
 */
using UnityEngine;
using System.Collections.Generic;

public class SaveHandler
{
    private static Dictionary<string, int> intDict = new Dictionary<string, int>();
    private static Dictionary<string, float> floatDict = new Dictionary<string, float>();
    private static Dictionary<string, string> stringDict = new Dictionary<string, string>();

    public const string kNumBuildingsRepaired = "num_buildings_repaired";
    public const string kNumGamesPlayed = "num_games_played";

    public static void SetInt(string _key, int _value)
    {
        intDict[_key] = _value;
    }

    public static void SetBool(string _key, bool _value)
    {
        SetInt(_key, _value ? 1 : 0);
    }

    public static void SetFloat(string _key, float _value)
    {
        floatDict[_key] = _value;
    }

    public static void SetString(string _key, string _value)
    {
        stringDict[_key] = _value;
    }

    public static int GetInt(string _key, int _default = 0)
    {
        if (intDict.ContainsKey(_key))
        {
            return intDict[_key];
        }

        return PlayerPrefs.GetInt(_key, _default);
    }

    /// <summary>
    /// Any nonzero stored int reads as true, and SetBool stores 1 or 0.
    /// </summary>
    public static bool GetBool(string _key, bool _default = false)
    {
        return GetInt(_key, _default ? 1 : 0) != 0;
    }

    public static float GetFloat(string _key, float _default = 0)
    {
        if (floatDict.ContainsKey(_key))
        {
            return floatDict[_key];
        }

        return PlayerPrefs.GetFloat(_key, _default);
    }

    public static string GetString(string _key, string _default = "")
    {
        if (stringDict.ContainsKey(_key))
        {
            return stringDict[_key];
        }

        return PlayerPrefs.GetString(_key, _default);
    }

    /// <summary>
    /// A key counts as present if it is in any buffer or already persisted, whatever its type.
    /// </summary>
    public static bool HasKey(string _key)
    {
        if (intDict.ContainsKey(_key) || floatDict.ContainsKey(_key) || stringDict.ContainsKey(_key))
        {
            return true;
        }

        return PlayerPrefs.HasKey(_key);
    }

    public static void DeleteAll()
    {
        intDict.Clear();
        floatDict.Clear();
        stringDict.Clear();

        PlayerPrefs.DeleteAll();
    }

    /// <summary>
    /// Removes the key from every buffer and from PlayerPrefs, so a name used for more than one
    /// type is gone entirely.
    /// </summary>
    public static void DeleteKey(string _key)
    {
        if (intDict.ContainsKey(_key))
        {
            intDict.Remove(_key);
        }
        if (floatDict.ContainsKey(_key))
        {
            floatDict.Remove(_key);
        }
        if (stringDict.ContainsKey(_key))
        {
            stringDict.Remove(_key);
        }

        if (PlayerPrefs.HasKey(_key))
        {
            PlayerPrefs.DeleteKey(_key);
        }
    }

    public static void Flush(bool _force = false)
    {
        // For example, a SetInt before that screen is shown stays buffered, and the next unforced
        // Flush after it appears writes it.
        if (!ManagersMaster.FTUEManager.HasScreenAlreadyBeenShown("chapter_two_repair_building_DumbVille_First") && !_force)
            return;

        foreach (string key in intDict.Keys)
        {
            int val = intDict[key];
            PlayerPrefs.SetInt(key, val);
        }
        foreach (string key in floatDict.Keys)
        {
            float val = floatDict[key];
            PlayerPrefs.SetFloat(key, val);
        }
        foreach (string key in stringDict.Keys)
        {
            string val = stringDict[key];
            PlayerPrefs.SetString(key, val);
        }

        // The buffers are emptied only after copying, so later reads return the same values from
        // PlayerPrefs.
        intDict.Clear();
        floatDict.Clear();
        stringDict.Clear();

        PlayerPrefs.Save();
    }

    /// <summary>
    /// With the key absent everywhere, GetInt yields 0 and the buffer then holds 1.
    /// </summary>
    public static void IncrementInt(string key)
    {
        SetInt(key, GetInt(key, 0) + 1);
    }

    public static void DecrementInt(string key)
    {
        SetInt(key, GetInt(key, 0) - 1);
    }
}
