using System;
using System.IO;
using System.Reflection;
using System.Runtime.Loader;
using System.Text;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Runs a test body as a new start of the player: the game, the stand-ins and this assembly are
/// loaded afresh, so every static (saved data in memory, singletons, the engine's clock) begins
/// anew, with its own PlayerPrefs file. Bodies capture nothing.
/// </summary>
public static class Isolated
{
    static readonly string[] Own = { "Tests", "Player", "Assembly-CSharp", "UnityEngine", "Plugins", "Android", "LitJSON" };

    class Context : AssemblyLoadContext
    {
        public Context() : base(true) { }

        protected override Assembly Load(AssemblyName name)
        {
            string path = Path.Combine(AppContext.BaseDirectory, name.Name + ".dll");
            return Array.IndexOf(Own, name.Name) >= 0 && File.Exists(path) ? LoadFromAssemblyPath(path) : null;
        }
    }

    public static void Run(Action body) { Run(body.Method, null); }

    public static void Run(Action<string> body, string arg) { Run(body.Method, arg); }

    static void Run(MethodInfo body, string arg)
    {
        string prefs = Path.Combine(Path.GetTempPath(), "player-prefs-" + Guid.NewGuid() + ".txt");
        Environment.SetEnvironmentVariable("PLAYER_PREFS", prefs);
        Directory.SetCurrentDirectory(Root);
        Context context = new Context();
        try
        {
            Type type = context.LoadFromAssemblyName(typeof(Isolated).Assembly.GetName()).GetType(body.DeclaringType.FullName);
            MethodInfo method = type.GetMethod(body.Name, BindingFlags.Static | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            method.Invoke(method.IsStatic ? null : Activator.CreateInstance(type, true), arg == null ? null : new object[] { arg });
        }
        catch (TargetInvocationException e)
        {
            System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw();
        }
        finally
        {
            context.Unload();
            File.Delete(prefs);
        }
    }

    /// <summary>The checkout (where Assets/ is).</summary>
    public static string Root
    {
        get
        {
            DirectoryInfo d = new DirectoryInfo(AppContext.BaseDirectory);
            while (!Directory.Exists(Path.Combine(d.FullName, "Assets"))) d = d.Parent;
            return d.FullName;
        }
    }
}

/// <summary>The player as a user drives it, inside an isolated body: what it printed is kept.</summary>
public static class Play
{
    static StringBuilder log;

    public static void Start(string scene)
    {
        log = new StringBuilder();
        Engine.Output = line => log.AppendLine(line);
        Player.Start(scene);
    }

    /// <summary>Runs command lines; a script's exception fails the test.</summary>
    public static void Do(params string[] commands)
    {
        foreach (string c in commands) Player.Run(c);
        Assert.DoesNotContain("[exception]", Log);
    }

    public static string Log { get { return log.ToString(); } }

    public static string Show(string name = null) { return Player.Show(name); }

    public static Transform Find(string name) { return Player.Find(name); }

    /// <summary>The object at "name/child/path", name found as by click; null where there is none.</summary>
    public static Transform At(string path)
    {
        if (path.StartsWith("/")) return Player.Find(path);
        string[] parts = path.Split('/');
        Transform t = Player.Find(parts[0]);
        for (int i = 1; i < parts.Length && t != null; i++)
        {
            Transform next = null;
            foreach (Transform c in t) if (c.name == parts[i]) next = c;
            t = next;
        }
        return t;
    }

    public static bool Active(string path)
    {
        Transform t = At(path);
        return t != null && t.gameObject.activeInHierarchy;
    }

    /// <summary>Forgets what was printed so far.</summary>
    public static void Clear() { log.Clear(); }
}

/// <summary>A race as a user starts it: from the level select, through the shop, to "Go".</summary>
public static class Race
{
    public static void Start(int big, int sub)
    {
        LocalDB.updateMaxBigLevel(big);
        LocalDB.updateMaxSubLevel(sub + 1);
        LocalDB.updateSceneUnlocked(big, true);
        Play.Start("SelectLevel");
        Play.Do("wait 2");
        for (int i = 0; i < big; i++) Play.Do("click Right", "wait 0.5");
        Play.Do("click " + big + "_" + sub, "wait 3", "click StartGame");
        Until(() => PlayerCar.isReady, 15);
    }

    /// <summary>Runs frames until the condition holds (fails after the given game seconds).</summary>
    public static void Until(System.Func<bool> condition, float seconds)
    {
        float end = Time.time + seconds;
        while (!condition())
        {
            Assert.True(Time.time < end, "timed out");
            Engine.Frame();
        }
        Assert.DoesNotContain("[exception]", Play.Log);
    }

    public static Transform Car { get { return PlayerCar.instance.trans; } }

    /// <summary>Drives on until the car has passed z.</summary>
    public static void To(float z) { Until(() => Car.position.z >= z, 20); }
}
