/*
 * Example host: plays the game and the loader around the plug-in on the stand-ins of stubs/. It lays
 * out a config folder, the screen, a local player and a camera, and four creatures (a 2-star troll
 * in range, a tamed boar, a wolf with no stars, a 3-star troll out of range), starts the plug-in with
 * AddComponent and runs frames; then a 3-star wolf spawns through SetLevel and the troll in range is
 * destroyed. Each second it prints what the banner drew, a line per draw.
 */
using System;
using System.IO;
using BepInEx;
using CreatureStarAlert;
using UnityEngine;

Paths.ConfigPath = Path.Combine(Path.GetTempPath(), "CreatureStarAlert.Example");
Screen.width = 1920;
Screen.height = 1080;
Localization.instance.AddWord("enemy_troll", "Troll");
Localization.instance.AddWord("enemy_boar", "Boar");
Localization.instance.AddWord("enemy_wolf", "Wolf");
new GameObject("Main Camera").AddComponent<Camera>();
Player.m_localPlayer = new GameObject("Player").AddComponent<Player>();

var troll = Creature("Troll", 3, new Vector3(20f, 0f, 20f));
Creature("Boar", 3, new Vector3(0f, 0f, 10f)).m_tamed = true;
Creature("Wolf", 1, new Vector3(-5f, 0f, 5f));
Creature("Troll", 4, new Vector3(0f, 0f, 300f));

new GameObject("BepInEx_Manager").AddComponent<CreatureStarAlertPlugin>();
Console.WriteLine($"Settings: {Path.Combine(Paths.ConfigPath, CreatureStarAlertPlugin.PluginGuid + ".cfg")}");
Run(2);

Console.WriteLine("A wolf spawns with 3 stars behind the player.");
Creature("Wolf", 1, new Vector3(0f, 0f, -40f)).SetLevel(4);
Run(1);

Console.WriteLine("The troll in range is unloaded.");
UnityEngine.Object.Destroy(troll.gameObject);
Run(2);

static Character Creature(string prefab, int level, Vector3 position)
{
    var character = new GameObject(prefab + "(Clone)").AddComponent<Character>();
    character.m_name = "$enemy_" + prefab.ToLowerInvariant();
    character.m_level = level;
    character.transform.position = position;
    return character;
}

static void Run(int seconds)
{
    for (var second = 0; second < seconds; second++)
    {
        for (var frame = 0; frame < 10; frame++)
        {
            StandInHost.RunFrame(0.1f);
        }

        Console.WriteLine($"t = {Time.time:F1} s, the banner drew:");
        foreach (var drawing in GUI.Drawn)
        {
            Console.WriteLine($"  {drawing}");
        }
    }
}
