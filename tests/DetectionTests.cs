/*
 * The detection job, through the plug-in as AddComponent starts it, with creatures of the stand-in
 * world; the decisions are read from the log that DebugLogging writes.
 */
using UnityEngine;
using Xunit;

namespace CreatureStarAlert.Tests;

public class DetectionTests
{
    [Fact]
    public void AStarredCreatureInRangeIsAlertedOnceAcrossScans()
    {
        // The default settings turn on debug logging, which Decisions reads.
        using var world = new World();
        World.Creature("Troll", 2, 30f);
        world.Start();

        World.Run(10f);

        // A hundred frames give four scans: the first alerts, and the next three find the troll
        // already alerted.
        Assert.Equal(1, world.Decisions("Loaded", "Troll", "Alerted"));
        Assert.Equal(3, world.Decisions("Loaded", "Troll", "AlreadyAlerted"));
    }

    [Fact]
    public void ACreatureSpawnedThroughSetLevelIsAlertedAsASpawn()
    {
        using var world = new World();
        world.Start();
        World.Run(1f);

        // With no stars the wolf is passed over when it is loaded; after SetLevel it is reported
        // with the reason Spawn.
        World.Creature("Wolf", 0, 20f).SetLevel(4);

        Assert.Equal(1, world.Decisions("Spawn", "Wolf", "Alerted"));
    }

    [Fact]
    public void StarsTamingPatternsAndDistanceStopAnAlert()
    {
        using var world = new World(
            "[General]\nDebug logging = true\n[Detection]\nCreature patterns =  troll* , , GREY*\nMax distance = 50");
        World.Creature("Troll", 1, 10f);
        World.Creature("Troll_Tame", 3, 10f).m_tamed = true;
        World.Creature("Boar", 3, 10f);
        World.Creature("Troll_Far", 3, 80f);
        World.Creature("Troll_Cave", 2, 10f).m_name = "$enemy_cave";
        World.Creature("Wolf", 2, 50f);
        world.Start();

        World.Run(0.1f);

        // The space after the prefab in the Decisions pattern keeps Troll from counting the Troll_
        // lines. Troll has too few stars, Troll_Tame is tamed, and Boar matches no pattern, so the
        // blank entry does not match everything.
        Assert.Equal(1, world.Decisions("Loaded", "Troll", "NotWatched"));
        Assert.Equal(1, world.Decisions("Loaded", "Troll_Tame", "NotWatched"));
        Assert.Equal(1, world.Decisions("Loaded", "Boar", "NotWatched"));
        Assert.Equal(1, world.Decisions("Loaded", "Troll_Far", "OutOfRange"));
        // Troll_Cave matches troll* by its prefab although its name is $enemy_cave, and Wolf
        // matches GREY* only through Grey Wolf, so case is ignored; at exactly 50 m Wolf is still
        // in range.
        Assert.Equal(1, world.Decisions("Loaded", "Troll_Cave", "Alerted"));
        Assert.Equal(1, world.Decisions("Loaded", "Wolf", "Alerted"));
    }

    [Fact]
    public void EnabledOffStopsEveryReportAndIncludeLoadedOffTheLoadedOnes()
    {
        using var world = new World();
        World.Creature("Troll", 2, 10f);
        world.Start();
        world.Set("Include loaded creatures", "false");

        World.Run(0.1f);
        World.Creature("Wolf", 0, 10f).SetLevel(3);
        world.Set("Enabled", "false");
        World.Creature("Boar", 0, 10f).SetLevel(3);

        // Loaded creatures are switched off before the first scan, so Troll is reported as
        // Disabled; spawns still alert until Enabled is false.
        Assert.Equal(1, world.Decisions("Loaded", "Troll", "Disabled"));
        Assert.Equal(1, world.Decisions("Spawn", "Wolf", "Alerted"));
        Assert.Equal(1, world.Decisions("Spawn", "Boar", "Disabled"));
    }

    [Theory]
    [InlineData("true", 2)]
    [InlineData("false", 1)]
    public void ReAlertOnZoneLoadDecidesWhetherACreatureThatCameBackIsAlertedAgain(string reAlert, int alerts)
    {
        using var world = new World($"[General]\nDebug logging = true\n[Detection]\nRe alert on zone load = {reAlert}");
        var troll = World.Creature("Troll", 2, 10f);
        world.Start();
        World.Run(0.1f);

        Object.Destroy(troll.gameObject);
        World.Run(3.5f);
        // The new creature takes the old one's id, so it counts as the same creature coming back
        // after 3.5 seconds away.
        World.Creature("Troll", 2, 10f).m_zdoid = troll.m_zdoid;
        World.Run(3.5f);

        Assert.Equal(alerts, world.Decisions("Loaded", "Troll", "Alerted"));
    }

    [Fact]
    public void AChangedDetectionSettingAndANewWorldSessionJudgeEveryCreatureAgain()
    {
        using var world = new World();
        World.Creature("Troll", 2, 10f);
        world.Start();
        World.Run(0.1f);

        world.Set("Stars minimum", "1");
        World.Run(3.5f);
        Player.m_localPlayer = new GameObject("Player").AddComponent<Player>();
        World.Run(3.5f);

        // Three alerts: the first scan, the rescan after Stars minimum changed, and the scan after
        // a new local player began a new session.
        Assert.Equal(3, world.Decisions("Loaded", "Troll", "Alerted"));
    }
}
