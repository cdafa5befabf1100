using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

static class TestSetup
{
    /// <summary>
    /// The tests run in a temporary folder holding a copy of Assets, as the host finds it from
    /// there, so that the editor's saves leave the shipped scenes alone.
    /// </summary>
    [System.Runtime.CompilerServices.ModuleInitializer]
    internal static void init()
    {
        string from = Host.findAssets();
        string root = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
        foreach (string file in Directory.GetFiles(from, "*", SearchOption.AllDirectories))
        {
            string to = Path.Combine(root, "Assets", Path.GetRelativePath(from, file));
            Directory.CreateDirectory(Path.GetDirectoryName(to));
            File.Copy(file, to);
        }
        Directory.SetCurrentDirectory(root);
        AppDomain.CurrentDomain.ProcessExit += (s, e) => Directory.Delete(root, true);
    }
}

/// <summary>
/// A host started as README says, with its log and screen captured, and a clean GameData folder.
/// </summary>
public sealed class TestGame : IDisposable
{
    public readonly Host host;
    public readonly List<string> log = new List<string>();
    readonly StringWriter m_screen = new StringWriter();

    public TestGame(bool editor = false, int seed = 1, bool keepSave = false, bool guide = true)
    {
        if (!keepSave && Directory.Exists("GameData"))
            Directory.Delete("GameData", true);
        if (!guide)
        {
            Directory.CreateDirectory("GameData");
            File.WriteAllText("GameData/config.ini", "[System]\ngameGuide = 0\n");
        }
        // One process runs many games here: prefabs cached from the last engine are gone.
        PrefabFactory.instance.releaseAssets();
        EngineHost.SeedRandom(seed);
        EngineHost.onLog += log.Add;
        host = new Host(editor);
        host.output = m_screen;
    }

    public TestGame run(params string[] lines)
    {
        foreach (string line in lines)
            host.execute(line);
        return this;
    }

    /// <summary>A new game, past its startup aside.</summary>
    public TestGame newGame()
    {
        return run("click uiNewGameBtn", "wait 7");
    }

    /// <summary>A tap and release at the screen pixel of a world point.</summary>
    public TestGame tap(Vector3 world)
    {
        Vector3 v = Camera.main.WorldToViewportPoint(world);
        string xy = (int)(v.x * Camera.main.pixelWidth) + " " + (int)(v.y * Camera.main.pixelHeight);
        return run("tap " + xy, "release " + xy);
    }

    /// <summary>The screen as show prints it.</summary>
    public string screen()
    {
        m_screen.GetStringBuilder().Clear();
        host.show();
        return m_screen.ToString();
    }

    public bool logged(string text)
    {
        return log.Exists(l => l.Contains(text));
    }

    public static GameWorldManager world { get { return GameWorldManager.instance; } }
    public static Player player { get { return GameWorldManager.instance.player; } }

    public void Dispose()
    {
        EngineHost.onLog -= log.Add;
    }
}
