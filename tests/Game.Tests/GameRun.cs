using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.Loader;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// One start of the game, as `dotnet run --project example` makes it, in a load context of its own so that the
/// game's static state is new, as in a new process. Commands are the example's; the output is what it prints.
/// </summary>
public sealed class GameRun : IDisposable
{
    /// <summary>The save key of the player's tokens.</summary>
    public const string Tokens = "Inventory_Inventory+Collection`1[Inventory+CurrencyTypes]_Tokens";

    sealed class Isolated : AssemblyLoadContext
    {
        public Isolated() : base(true) { }

        protected override Assembly Load(AssemblyName _name)
        {
            string path = Path.Combine(AppContext.BaseDirectory, _name.Name + ".dll");
            return _name.Name is "Game" or "Stubs" or "Example" ? LoadFromAssemblyPath(path) : null;
        }
    }

    readonly Isolated context = new Isolated();
    readonly object session;
    readonly MethodInfo execute;

    /// <summary>All that the game printed since it started.</summary>
    public string Output { get; private set; } = "";

    public GameRun(string _prefsFile)
    {
        Assembly example = context.LoadFromAssemblyPath(Path.Combine(AppContext.BaseDirectory, "Example.dll"));
        Type type = example.GetType("Session");
        execute = type.GetMethod("Execute");
        session = Capture(() => Activator.CreateInstance(type, _prefsFile));
    }

    /// <summary>A new PlayerPrefs file path in a fresh folder.</summary>
    public static string NewPrefsFile()
    {
        string folder = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(folder);
        return Path.Combine(folder, "PlayerPrefs.txt");
    }

    /// <summary>A new PlayerPrefs file holding these ints and strings, in the stand-in's format.</summary>
    public static string Prefs(IEnumerable<(string key, int value)> _ints, params (string key, string value)[] _strings)
    {
        JsonObject ints = new JsonObject(), strings = new JsonObject();
        foreach ((string key, int value) in _ints)
        {
            ints[key] = value;
        }
        foreach ((string key, string value) in _strings)
        {
            strings[key] = value;
        }
        string prefs = NewPrefsFile();
        File.WriteAllText(prefs, new JsonObject { ["ints"] = ints, ["floats"] = new JsonObject(), ["strings"] = strings }.ToJsonString());
        return prefs;
    }

    /// <summary>The given tutorial screens (none: all of the scene's, and the tutorial completed) shown and their chapters (key without "_Start") complete, as FTUEManager saves them.</summary>
    public static IEnumerable<(string, int)> TutorialDone(params string[] _screens)
    {
        if (_screens.Length == 0)
        {
            _screens = ((Array)typeof(Scene).GetField("tutorial", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null)).Cast<ITuple>().Select(s => (string)s[0]).ToArray();
            yield return ("FTUECompleted", 1);
        }
        foreach (string key in _screens)
        {
            yield return ("FTUEShown_" + key, 1);
            yield return ("FTUEChapterComplete_" + Regex.Replace(key, "_Start$", ""), 1);
        }
    }

    /// <summary>The last number shown after the label.</summary>
    public static int Number(string _shown, string _label)
    {
        return int.Parse(Regex.Matches(_shown, Regex.Escape(_label) + ": (-?\\d+)").Last().Groups[1].Value);
    }

    /// <summary>Runs the command lines and gives what they printed.</summary>
    public string Do(params string[] _lines)
    {
        string before = Output;
        foreach (string line in _lines)
        {
            Capture(() => execute.Invoke(session, new object[] { line }));
        }
        return Output.Substring(before.Length);
    }

    /// <summary>A static member of the game or its stand-ins in this run: a call with arguments, else a field or property.</summary>
    public object Static(string _type, string _member, params object[] _args)
    {
        Type type = null;
        foreach (Assembly assembly in context.Assemblies)
        {
            type ??= assembly.GetType(_type);
        }
        MethodInfo method = type.GetMethod(_member, BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic);
        if (method != null)
        {
            return Capture(() => method.Invoke(null, _args));
        }
        PropertyInfo property = type.GetProperty(_member, BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic);
        return property != null ? property.GetValue(null) : type.GetField(_member, BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic).GetValue(null);
    }

    object Capture(Func<object> _action)
    {
        TextWriter output = Console.Out, error = Console.Error;
        StringWriter writer = new StringWriter();
        Console.SetOut(writer);
        Console.SetError(writer);
        try
        {
            return _action();
        }
        catch (TargetInvocationException exception)
        {
            throw exception.InnerException;
        }
        finally
        {
            Console.SetOut(output);
            Console.SetError(error);
            Output += writer.ToString();
        }
    }

    public void Dispose()
    {
        context.Unload();
    }
}
