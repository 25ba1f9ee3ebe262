/*
 * The banner job, through the plug-in as AddComponent starts it, reading what the stand-in GUI
 * recorded in the last frame. The camera and the player stand at the origin, looking along z.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

namespace CreatureStarAlert.Tests;

public class BannerTests
{
    [Fact]
    public void AStarredCreatureInRangeShowsItsBannerInTheConfiguredColoursAndDefaultLayout()
    {
        using var world = new World("[Alert]\nName color = 112233FF");
        World.Creature("Troll", 2, 30f);
        world.Start();

        // Three frames in, the rectangle's alpha is expected at 0.4 of its full 0.65, a fade still
        // under way; the further second reaches the settled frame that the later checks read.
        World.Run(0.3f);
        Assert.Equal(0.65f * 0.4f, GUI.Drawn[0].Color.a, 3);
        World.Run(1f);

        // The seven texts are the arrow, a spacer, the name, a spacer, one star per star level, a
        // spacer and the distance. The name is Troll because World maps $enemy_troll to it, and 30
        // m is the distance from the camera at the origin to z = 30.
        Assert.Equal(new[] { "➤", "  ", "Troll", "  ", "★★", "  ", "(30 m)" }, World.Texts);
        Assert.Equal((Color)new Color32(0x11, 0x22, 0x33, 0xFF), World.Drawn("Troll").Color);
        Assert.Equal((Color)new Color32(0xFF, 0xC5, 0x3B, 0xFF), World.Drawn("★★").Color);
        Assert.Equal((Color)new Color32(0xA8, 0xA8, 0xA8, 0xFF), World.Drawn("(30 m)").Color);
        // CalcSize returns the font size as the height, so 27 here is the default font size, and
        // 20 in the next test comes from Font size = 20.
        Assert.Equal(27f, World.Drawn("Troll").Rect.height);
        var rectangle = GUI.Drawn[0];
        Assert.Null(rectangle.Text);
        Assert.Equal(new Color(0f, 0f, 0f, 0.65f), rectangle.Color);
        // The rectangle is drawn first; its centre at 960, 54 is half the 1920 width and 5 % of
        // the 1080 height.
        Assert.Equal(960f, rectangle.Rect.center.x, 3);
        Assert.Equal(54f, rectangle.Rect.center.y, 3);
    }

    [Fact]
    public void ThePlacementPutsTheAnchorPointAtThePositionInPercentOrPixels()
    {
        using var world = new World("[Alert]\nAnchor = TopLeft\nPosition x = 10\nPosition y = 20\nFont size = 20");
        World.Creature("Troll", 2, 30f);
        world.Start();
        World.Run(1f);

        Assert.Equal(20f, World.Drawn("Troll").Rect.height);
        // With TopLeft and percent units, the rectangle's corner sits at 10 % of 1920 = 192 and 20
        // % of 1080 = 216.
        Assert.Equal(192f, GUI.Drawn[0].Rect.x, 3);
        Assert.Equal(216f, GUI.Drawn[0].Rect.y, 3);

        world.Set("Anchor", "BottomRight");
        world.Set("Position unit", "Pixels");
        world.Set("Position x", "300");
        world.Set("Position y", "400");
        World.Run(0.1f);

        // BottomRight in pixels puts the right edge at 300 and the bottom edge at 400; World.Set
        // reloads the file, and one frame is enough for the new layout.
        Assert.Equal(300f, GUI.Drawn[0].Rect.x + GUI.Drawn[0].Rect.width, 3);
        Assert.Equal(400f, GUI.Drawn[0].Rect.y + GUI.Drawn[0].Rect.height, 3);
    }

    [Fact]
    public void HiddenDistanceHiddenArrowAndAnEmptyGlyphLeaveTheirPlaceholdersEmpty()
    {
        using var world = new World("[Alert]\nShow distance = false\nShow arrow = false\nShow rectangle = false");
        World.Creature("Troll", 2, 30f);
        world.Start();
        World.Run(1f);

        Assert.Equal(new[] { "  ", "Troll", "  ", "★★", "  " }, World.Texts);
        // Texts keeps empty strings, so the hidden parts are not drawn at all while the three
        // spacers stay; no drawing without text means no rectangle texture was drawn.
        Assert.DoesNotContain(GUI.Drawn, drawing => drawing.Text == null);

        world.Set("Show arrow", "true");
        world.Set("Arrow glyph", "");
        World.Run(0.1f);

        Assert.Equal(new[] { "  ", "Troll", "  ", "★★", "  " }, World.Texts);
    }

    [Fact]
    public void TheArrowPointsUpForACreatureAheadAndRightForOneToTheRight()
    {
        using var world = new World();
        var troll = World.Creature("Troll", 2, 30f);
        world.Start();
        World.Run(1f);

        // The glyph points right when unrotated and rotation is clockwise on screen, so a creature
        // straight ahead along z gives -90 to point up; one at x = 30 needs no turn.
        Assert.Equal(-90f, World.Drawn("➤").Rotation, 3);

        troll.transform.position = new Vector3(30f, 0f, 0f);
        World.Run(0.1f);

        Assert.Equal(0f, World.Drawn("➤").Rotation, 3);
    }

    [Fact]
    public void ABannerEndsAfterDurationSecondsOrWithZeroWhenItsCreatureIsDestroyed()
    {
        using var world = new World("[Alert]\nBanner format = {name}");
        var troll = World.Creature("Troll", 2, 10f);
        World.Creature("Wolf", 2, 20f);
        World.Creature("Boar", 2, 30f);
        world.Start();

        // After a hundred frames Troll, the nearest at 10 m, is still shown; the format {name}
        // makes the name the only text.
        World.Run(10f);
        Assert.Equal(new[] { "Troll" }, World.Texts);

        Object.Destroy(troll.gameObject);
        World.Run(0.1f);
        Assert.Equal(new[] { "Grey Wolf" }, World.Texts);

        world.Set("Duration seconds", "2");
        World.Run(2.5f);
        // With a 2 second duration the wolf's banner is gone after 2.5 seconds; Boar has no
        // localized word, so its raw token shows.
        Assert.Equal(new[] { "$enemy_boar" }, World.Texts);
    }

    [Theory]
    [InlineData("false", "$enemy_lox $enemy_neck $enemy_deer")]
    [InlineData("true", "$enemy_deer $enemy_boar $enemy_lox")]
    public void AFullQueueKeepsAndShowsTheBestAlertsOnTheChosenCriterion(string preferMostStars, string shown)
    {
        using var world = new World(
            $"[Alert]\nBanner format = {{name}}\nDuration seconds = 1\nPrefer most stars = {preferMostStars}");
        World.Creature("Troll", 2, 40f);
        World.Creature("Wolf", 3, 30f);
        World.Creature("Boar", 4, 50f);
        World.Creature("Neck", 2, 10f);
        World.Creature("Lox", 3, 10f);
        World.Creature("Deer", 5, 20f);
        world.Start();

        var names = new List<string>();
        for (var frame = 0; frame < 60; frame++)
        {
            World.Run(0.1f);
            // Each frame shows at most one name, and a name is kept only when it differs from the
            // last one kept, so each banner counts once.
            var name = World.Texts.SingleOrDefault();
            if (name != null && name != names.LastOrDefault())
            {
                names.Add(name);
            }
        }

        // Only three of the six creatures are shown in six seconds of one-second banners. Without
        // the option, Lox and Neck at 10 m come before Deer at 20 m; with it, Deer with 5 stars
        // and Boar with 4 come first, then Lox, which is nearer than Wolf with the same 3 stars.
        Assert.Equal(shown, string.Join(" ", names));
    }
}
