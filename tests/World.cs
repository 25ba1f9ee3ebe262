/*
 * Test helper: a fresh stand-in world for each test, as the host lays it out: a config folder, a
 * 1920 by 1080 screen, a local player and a camera at the origin looking along z, creatures, the
 * plug-in started with AddComponent, frames, the console log and what the banner drew.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using BepInEx;
using BepInEx.Configuration;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace CreatureStarAlert.Tests;

internal sealed class World : IDisposable
{
    private readonly TextWriter _console = Console.Out;
    private readonly StringWriter _log = new();
    private CreatureStarAlertPlugin _plugin;

    /// <summary>
    ///     Writes <paramref name="settings"/> as the settings file the plug-in will find.
    /// </summary>
    public World(string settings = "[General]\nDebug logging = true")
    {
        StandInHost.Reset();
        Paths.ConfigPath = Path.Combine(Path.GetTempPath(), "CreatureStarAlert.Tests", Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(Paths.ConfigPath);
        File.WriteAllText(ConfigPath, settings);
        Console.SetOut(_log);
        new GameObject("Main Camera").AddComponent<Camera>();
        Player.m_localPlayer = new GameObject("Player").AddComponent<Player>();
        Localization.instance.AddWord("enemy_troll", "Troll");
        Localization.instance.AddWord("enemy_wolf", "Grey Wolf");
    }

    public static string ConfigPath => Path.Combine(Paths.ConfigPath, "CreatureStarAlert.cfg");

    public string Log => _log.ToString();

    /// <summary>The texts that the banner drew in the last frame, left to right.</summary>
    public static string[] Texts => GUI.Drawn.Where(drawing => drawing.Text != null).Select(drawing => drawing.Text).ToArray();

    public static GUIDrawing Drawn(string text) => GUI.Drawn.Single(drawing => drawing.Text == text);

    public CreatureStarAlertPlugin Start() =>
        _plugin = new GameObject("BepInEx_Manager").AddComponent<CreatureStarAlertPlugin>();

    /// <summary>
    ///     A creature loaded at (x, 0, z), named after its prefab, e.g. "Troll(Clone)" with "$enemy_troll".
    /// </summary>
    public static Character Creature(string prefab, int stars, float z, float x = 0f)
    {
        var character = new GameObject(prefab + "(Clone)").AddComponent<Character>();
        character.m_name = "$enemy_" + prefab.ToLowerInvariant();
        character.m_level = stars + 1;
        character.transform.position = new Vector3(x, 0f, z);
        return character;
    }

    public static void Run(float seconds)
    {
        for (var frame = 0; frame < Math.Round(seconds * 10); frame++)
        {
            StandInHost.RunFrame(0.1f);
        }
    }

    /// <summary>How many decisions of the debug log read "{reason} {prefab} ...: {outcome}".</summary>
    public int Decisions(string reason, string prefab, string outcome) =>
        Regex.Matches(Log, $@"\] {reason} {prefab} .*: {outcome}\r?$", RegexOptions.Multiline).Count;

    /// <summary>Edits a setting in the file and has the running plug-in's ConfigFile read it again.</summary>
    public void Set(string key, string value) => Edit(_plugin.Config, key, value);

    public static void Edit(ConfigFile file, string key, string value)
    {
        var text = File.ReadAllText(file.ConfigFilePath);
        File.WriteAllText(file.ConfigFilePath, Regex.Replace(text, $"^{key} = .*$", $"{key} = {value}", RegexOptions.Multiline));
        file.Reload();
    }

    public void Dispose()
    {
        Console.SetOut(_console);
        StandInHost.Reset();
        Directory.Delete(Paths.ConfigPath, true);
    }
}
