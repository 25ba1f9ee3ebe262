/*
 * The settings job: PluginConfig bound to the stand-in ConfigFile as the plug-in binds it.
 */
using System.IO;
using System.Text.RegularExpressions;
using BepInEx.Configuration;
using CreatureStarAlert.Config;
using UnityEngine;
using Xunit;

namespace CreatureStarAlert.Tests;

public class SettingsTests
{
    [Fact]
    public void ANewFileGetsEverySettingUnderItsSectionWithItsReadableKey()
    {
        using var world = new World("");
        world.Start();

        var text = File.ReadAllText(World.ConfigPath);
        // An empty file gets 28 keys written, each a capital letter followed by lowercase words
        // and spaces.
        Assert.Equal(28, Regex.Matches(text, "^[A-Z][a-z ]+ = ", RegexOptions.Multiline).Count);
        // [^\[]* keeps each match inside its own section, and \r?\n allows either line ending.
        Assert.Matches(@"\[General\][^\[]*\nEnabled = true", text);
        Assert.Matches(@"\[Detection\][^\[]*\nMax distance = 100\r?\n[^\[]*Re alert on zone load = true", text);
        Assert.Matches(@"\[Alert\][^\[]*\nStar color = FFC53BFF\r?\n", text);
    }

    [Fact]
    public void ValuesInTheFileAreReadBackClampedOrParsed()
    {
        using var world = new World(
            "[Detection]\nMax distance = 42.5\nCreature patterns = Troll, *wolf\nStars minimum = 12\n" +
            "[Alert]\nName color = 11223344\nAnchor = Nowhere\nPosition unit = Pixels");

        // No plug-in runs here; PluginConfig binds directly to the file that World wrote.
        var config = new PluginConfig(new ConfigFile(World.ConfigPath, true));

        // Values are read back parsed: Stars minimum 12 is clamped to 9, the hex name colour keeps
        // its 44 alpha, and the unknown anchor Nowhere falls back to Center.
        Assert.Equal(42.5f, config.MaxDistance);
        Assert.Equal("Troll, *wolf", config.CreaturePatterns);
        Assert.Equal(9, config.StarsMinimum);
        Assert.Equal((Color)new Color32(0x11, 0x22, 0x33, 0x44), config.NameColor);
        Assert.Equal(BannerAnchor.Center, config.Anchor);
        Assert.Equal(PositionUnit.Pixels, config.PositionUnit);
    }

    [Fact]
    public void OnlyTheFiveDetectionSettingsRaiseDetectionChanged()
    {
        using var world = new World("");
        var file = new ConfigFile(World.ConfigPath, true);
        var config = new PluginConfig(file);
        var raised = 0;
        config.DetectionChanged += (_, _) => raised++;

        // World.Edit rewrites one key and reloads the file; these three settings change without
        // raising DetectionChanged.
        World.Edit(file, "Enabled", "false");
        World.Edit(file, "Duration seconds", "5");
        World.Edit(file, "Re alert on zone load", "false");
        Assert.Equal(0, raised);

        World.Edit(file, "Stars minimum", "3");
        World.Edit(file, "Creature patterns", "Troll");
        World.Edit(file, "Max distance", "50");
        World.Edit(file, "Ignore tamed", "false");
        World.Edit(file, "Include loaded creatures", "false");
        // Each of the five detection edits raises the event once.
        Assert.Equal(5, raised);
    }
}
