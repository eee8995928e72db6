// One run of the game as the host drives it: the scene built and woken, then the player's commands.
using System;
using System.Globalization;
using System.Linq;
using StandIn;
using UnityEngine;
using UnityEngine.UI;

public class Session
{
    /// <summary>Builds the scene with its PlayerPrefs in <paramref name="_prefsFile"/>, wakes it and runs the first frame.</summary>
    public Session(string _prefsFile)
    {
        EngineHost.Reset();
        EngineHost.PlayerPrefsFile = _prefsFile;
        EngineHost.SceneBuilder = Scene.Build;
        Scene.Build();
        EngineHost.Step();
    }

    /// <summary>Runs one command line; false once the game has quit.</summary>
    public bool Execute(string _line)
    {
        string[] words = _line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0)
        {
            return true;
        }
        Console.WriteLine("> " + _line.Trim());
        switch (words[0])
        {
            case "frames":
                EngineHost.Frames(int.Parse(words[1], CultureInfo.InvariantCulture));
                break;
            case "seconds":
                EngineHost.Seconds(Number(words[1]));
                break;
            case "click":
                Click(Rest(_line));
                break;
            case "tap":
                Drag(new Vector2(Number(words[1]), Number(words[2])), new Vector2(Number(words[1]), Number(words[2])));
                break;
            case "drag":
                Drag(new Vector2(Number(words[1]), Number(words[2])), new Vector2(Number(words[3]), Number(words[4])));
                break;
            case "pinch":
                Pinch(new Vector2(Number(words[1]), Number(words[2])), Number(words[3]), Number(words[4]));
                break;
            case "key":
                EngineHost.Key(Enum.Parse<KeyCode>(words[1], true));
                EngineHost.Step();
                break;
            case "show":
                Show(Rest(_line));
                break;
            case "pause":
                EngineHost.SendToAll("OnApplicationPause", true);
                break;
            case "quit":
                EngineHost.Quit();
                return false;
            default:
                Console.WriteLine("unknown command: " + words[0]);
                break;
        }
        return true;
    }

    static float Number(string _word)
    {
        return float.Parse(_word, CultureInfo.InvariantCulture);
    }

    static string Rest(string _line)
    {
        string trimmed = _line.Trim();
        int space = trimmed.IndexOf(' ');
        return space < 0 ? "" : trimmed.Substring(space + 1).Trim();
    }

    /// <summary>The finger goes down at the first point, moves to the second over a few frames and lifts.</summary>
    static void Drag(Vector2 _from, Vector2 _to)
    {
        EngineHost.Pointer(_from, true);
        EngineHost.Step();
        if (_from != _to)
        {
            for (int i = 1; i <= 10; i++)
            {
                EngineHost.Pointer(Vector2.Lerp(_from, _to, i / 10f), true);
                EngineHost.Step();
            }
        }
        EngineHost.Pointer(_to, false);
        EngineHost.Step();
    }

    /// <summary>Two fingers, one above the other about the point, go down the first distance apart, move to the second over a few frames and lift.</summary>
    static void Pinch(Vector2 _centre, float _from, float _to)
    {
        for (int i = 0; i <= 10; i++)
        {
            Vector2 half = new Vector2(0f, Mathf.Lerp(_from, _to, i / 10f) / 2f);
            EngineHost.Touches(_centre + half, _centre - half);
            EngineHost.Step();
        }
        EngineHost.Touches();
        EngineHost.Step();
    }

    /// <summary>What the EventSystem does for a touch on a button: onClick on an active, interactable button.</summary>
    static void Click(string _path)
    {
        GameObject target = Find(_path);
        Button button = target != null ? target.GetComponent<Button>() : null;
        if (button == null)
        {
            Console.WriteLine("no button at " + _path);
        }
        else if (!button.gameObject.activeInHierarchy || !button.interactable)
        {
            Console.WriteLine("button not clickable: " + _path);
        }
        else
        {
            button.onClick.Invoke();
            EngineHost.Step();
        }
    }

    static void Show(string _path)
    {
        GameObject target = Find(_path);
        if (target == null)
        {
            Console.WriteLine("nothing at " + _path);
            return;
        }
        Console.WriteLine(Path(target.transform) + (target.activeInHierarchy ? " active" : " inactive"));
        foreach (Text text in target.GetComponentsInChildren<Text>(false))
        {
            Console.WriteLine("  " + Path(text.transform) + ": " + text.text);
        }
    }

    /// <summary>The object at a path from a root, or the one object whose path ends with it.</summary>
    public static GameObject Find(string _path)
    {
        GameObject[] all = EngineHost.objects.Where(o => o != null && !o.m_IsAsset).ToArray();
        GameObject exact = all.FirstOrDefault(o => Path(o.transform) == _path);
        if (exact != null)
        {
            return exact;
        }
        GameObject[] ends = all.Where(o => Path(o.transform).EndsWith("/" + _path)).ToArray();
        return ends.Length == 1 ? ends[0] : null;
    }

    public static string Path(Transform _transform)
    {
        return _transform.parent == null ? _transform.name : Path(_transform.parent) + "/" + _transform.name;
    }
}
