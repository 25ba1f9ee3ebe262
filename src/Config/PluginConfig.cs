/*
 * Binds every user setting to a BepInEx ConfigFile in the constructor, keeping one ConfigEntry per
 * setting, and exposes the current values through read-only properties. The properties are split
 * over the detection, filter, priority and banner interfaces, so each consumer sees only its own
 * slice. Keys in the file are derived from the property names by ReadableKey, so renaming a
 * property renames its key. Anchor and unit are stored as strings and parsed on every read,
 * falling back to Center and Percent. Changes to the five settings that shape detection are
 * relayed through a single DetectionChanged event.
 */
using System;
using System.Text;
using BepInEx.Configuration;
using UnityEngine;

namespace CreatureStarAlert.Config;

/// <summary>
///     Positions the configured point of the banner: which corner, edge or middle of the
///     rectangle lands on the screen position, so the banner extends away from it.
/// </summary>
public enum BannerAnchor
{
    /// <summary>
    /// Members run row by row from top to bottom, and left to right within a row. ParseAnchor maps
    /// the config strings to them through explicit cases, not by numeric value.
    /// </summary>
    TopLeft,
    TopCenter,
    TopRight,

    Left,
    Center,
    Right,

    BottomLeft,
    BottomCenter,
    BottomRight,
}

/// <summary>
///     Whether <c>PositionX</c> and <c>PositionY</c> are percents of the screen size or
///     plain pixels from its top left corner.
/// </summary>
public enum PositionUnit
{
    /// <summary>
    ///     Percents of the screen: X 0 is the left edge, 100 the right edge, Y 0 the top edge, 100 the bottom edge.
    /// </summary>
    Percent,

    /// <summary>
    ///     Pixels from the top left corner of the screen.
    /// </summary>
    Pixels,
}

/// <summary>
///     User facing configuration, bound to the plugin <c>ConfigFile</c>.
/// </summary>
public interface IDetectionConfig : IAlertPriorityConfig
{
    bool Enabled { get; }

    bool DebugLogging { get; }

    /// <summary>
    /// An inclusive threshold in the range 0 to 9: with 2, a creature with 2 or more stars
    /// qualifies and one with 1 star does not.
    /// </summary>
    int StarsMinimum { get; }

    /// <summary>
    /// Metres, from 0 to 500. Here 0 switches the distance filter off; it does not mean a range of
    /// zero.
    /// </summary>
    float MaxDistance { get; }

    bool IgnoreTamed { get; }

    bool IncludeLoadedCreatures { get; }

    bool ReAlertOnZoneLoad { get; }

    float ScanIntervalSeconds { get; }
}

public interface ICreatureFilterConfig
{
    /// <summary>
    /// Returned exactly as stored, without splitting or trimming. The default "*" watches every
    /// creature.
    /// </summary>
    string CreaturePatterns { get; }
}

/// <summary>
/// Both IDetectionConfig and IBannerConfig extend this interface, so the detection side and the
/// banner side read the same PreferMostStars entry.
/// </summary>
public interface IAlertPriorityConfig
{
    bool PreferMostStars { get; }
}

public interface IBannerConfig : IAlertPriorityConfig
{
    /// <summary>
    /// Seconds in the range 0 to 120. With 0, the banner stays until the creature is unloaded or
    /// dies.
    /// </summary>
    float DurationSeconds { get; }

    BannerAnchor Anchor { get; }

    /// <summary>
    /// Read in the unit that PositionUnit gives. X and Y share the range 0 to 10000.
    /// </summary>
    int PositionX { get; }

    int PositionY { get; }

    PositionUnit PositionUnit { get; }

    string BannerFormat { get; }

    bool ShowDistance { get; }

    bool ShowArrow { get; }

    string ArrowGlyph { get; }

    /// <summary>
    /// Degrees in the range -360 to 360, default 90, added to the yaw based rotation. A positive
    /// value turns the glyph counter-clockwise.
    /// </summary>
    int ArrowRotationOffset { get; }

    Color NameColor { get; }

    Color ArrowColor { get; }

    Color StarColor { get; }

    Color DistanceColor { get; }

    bool ShowRectangle { get; }

    int RectangleOpacity { get; }

    int MaxQueuedAlerts { get; }

    /// <summary>
    /// 0 means automatic sizing from the screen height; any other value is a size of 1 to 120
    /// pixels.
    /// </summary>
    int FontSize { get; }
}

/// <summary>
/// One instance backs every configuration interface, so consumers holding different interfaces read
/// the same entries.
/// </summary>
public sealed class PluginConfig : IDetectionConfig, ICreatureFilterConfig, IBannerConfig
{
    /// <summary>
    /// Section names group keys in the config file. BepInEx identifies an entry by its section and
    /// key, so moving a setting to another section starts it again from its default.
    /// </summary>
    private const string GeneralSection = "General";
    private const string DetectionSection = "Detection";
    private const string AlertSection = "Alert";

    // Values of the 'Anchor' and 'PositionUnit' settings, as they are written in the config file
    /// <summary>
    /// Each anchor string appears twice: in the AcceptableValueList of the Anchor binding and as a
    /// case in ParseAnchor. Adding an anchor therefore means updating both, as well as
    /// BannerAnchor.
    /// </summary>
    private const string PositionTopLeft = "TopLeft";
    private const string PositionTopCenter = "TopCenter";
    private const string PositionTopRight = "TopRight";
    private const string PositionLeft = "Left";
    private const string PositionCenter = "Center";
    private const string PositionRight = "Right";
    private const string PositionBottomLeft = "BottomLeft";
    private const string PositionBottomCenter = "BottomCenter";
    private const string PositionBottomRight = "BottomRight";
    /// <summary>
    /// ParseUnit compares only against PositionUnitPixels; any other value reads as Percent.
    /// </summary>
    private const string PositionUnitPercent = "Percent";
    private const string PositionUnitPixels = "Pixels";

    // Bounds of the 'PositionX' and 'PositionY' settings: a coordinate, in pixels as well as in percents.
    private const int MaxScreenCoordinate = 10000;

    // The game only loads zones and their creatures around the player (about 200 m with
    // its default settings), so a wider radius could never match anything.
    private const float MaxLoadedCreatureDistance = 500.0f;

    /// <summary>
    /// Each entry is bound once in the constructor and never replaced. The properties below read
    /// Value on every access instead of caching it, so a changed setting shows at the next read.
    /// </summary>
    private readonly ConfigEntry<bool> _enabled;
    private readonly ConfigEntry<bool> _debugLogging;
    private readonly ConfigEntry<int> _starsMinimum;
    private readonly ConfigEntry<string> _creaturePatterns;
    private readonly ConfigEntry<float> _maxDistance;
    private readonly ConfigEntry<bool> _ignoreTamed;
    private readonly ConfigEntry<bool> _includeLoadedCreatures;
    private readonly ConfigEntry<bool> _reAlertOnZoneLoad;
    private readonly ConfigEntry<float> _scanIntervalSeconds;

    private readonly ConfigEntry<float> _durationSeconds;
    private readonly ConfigEntry<string> _anchor;
    private readonly ConfigEntry<int> _positionX;
    private readonly ConfigEntry<int> _positionY;
    private readonly ConfigEntry<string> _positionUnit;
    private readonly ConfigEntry<Color> _nameColor;
    private readonly ConfigEntry<Color> _starColor;
    private readonly ConfigEntry<Color> _distanceColor;
    private readonly ConfigEntry<bool> _showRectangle;
    private readonly ConfigEntry<int> _rectangleOpacity;
    private readonly ConfigEntry<bool> _showDistance;
    private readonly ConfigEntry<string> _bannerFormat;
    private readonly ConfigEntry<bool> _showArrow;
    private readonly ConfigEntry<string> _arrowGlyph;
    private readonly ConfigEntry<int> _arrowRotationOffset;
    private readonly ConfigEntry<Color> _arrowColor;
    private readonly ConfigEntry<int> _maxQueuedAlerts;
    private readonly ConfigEntry<int> _fontSize;
    /// <summary>
    /// Bound in the Alert section, but exposed through IAlertPriorityConfig to detection as well.
    /// </summary>
    private readonly ConfigEntry<bool> _preferMostStars;

    /// <summary>
    /// Every entry must be bound before the SettingChanged subscriptions at the end, because those
    /// subscriptions use the fields assigned here.
    /// </summary>
    public PluginConfig(ConfigFile file)
    {
        _enabled = Bind(
            file,
            GeneralSection,
            nameof(Enabled),
            true,
            "Enable the creature star alerts.");

        _debugLogging = Bind(
            file,
            GeneralSection,
            nameof(DebugLogging),
            false,
            "Log every detection decision. Verbose, intended for troubleshooting only.");

        // BepInEx clamps a value outside 0 to 9 read from the file to the nearest bound, which
        // keeps StarsMinimum within that range.
        _starsMinimum = Bind(
            file,
            DetectionSection,
            nameof(StarsMinimum),
            2,
            new ConfigDescription(
                "Minimum number of stars required to raise an alert (2 = 2 stars and above).",
                new AcceptableValueRange<int>(0, 9)));

        _creaturePatterns = Bind(
            file,
            DetectionSection,
            nameof(CreaturePatterns),
            "*",
            "Comma separated list of creatures to watch. Accepts the prefab name (for example 'Moose') " +
            "or the localised display name. Supports the '*' wildcard and is case insensitive. " +
            "'*' watches every creature.");

        // The cap comes from MaxLoadedCreatureDistance in both the description text and the range,
        // so changing the constant moves both together.
        _maxDistance = Bind(
            file,
            DetectionSection,
            nameof(MaxDistance),
            100.0f,
            new ConfigDescription(
                "Maximum distance in metres between the player and the creature for an alert. " +
                "0 = no distance filter: every creature the game has loaded is considered. The game unloads " +
                "zones and their creatures beyond its simulation distance (about 200 m with the default " +
                $"settings), so the setting stops at {MaxLoadedCreatureDistance} m: a larger value could " +
                "never make a difference.",
                new AcceptableValueRange<float>(0.0f, MaxLoadedCreatureDistance)));

        _ignoreTamed = Bind(
            file,
            DetectionSection,
            nameof(IgnoreTamed),
            true,
            "Ignore tamed creatures: they never raise an alert. Their tamed offspring inherit their " +
            "stars, so a farm would otherwise keep the banner busy.");

        _includeLoadedCreatures = Bind(
            file,
            DetectionSection,
            nameof(IncludeLoadedCreatures),
            true,
            "Also alert for star creatures found when entering or loading a zone, not only on fresh spawns.");

        _reAlertOnZoneLoad = Bind(
            file,
            DetectionSection,
            nameof(ReAlertOnZoneLoad),
            true,
            "Forget the alert of a creature when it unloads or leaves the detection radius, " +
            "so appearing again raises a new alert. When false, each creature is only alerted " +
            "once per world session.");

        // A value from the file outside 0.25 to 30 is clamped to the nearer bound; for example, 0
        // becomes 0.25.
        _scanIntervalSeconds = Bind(
            file,
            DetectionSection,
            nameof(ScanIntervalSeconds),
            3.0f,
            new ConfigDescription(
                "How often, in seconds, loaded zones are scanned for star creatures.",
                new AcceptableValueRange<float>(0.25f, 30.0f)));

        _durationSeconds = Bind(
            file,
            AlertSection,
            nameof(DurationSeconds),
            0.0f,
            new ConfigDescription(
                "How long the banner stays on screen, in seconds. " +
                "0 = keep it on screen until the creature is unloaded or dies.",
                new AcceptableValueRange<float>(0.0f, 120.0f)));

        // Stored as a string restricted by an AcceptableValueList. ParseAnchor still turns an
        // unknown or misspelled value into Center, which is also the default.
        _anchor = Bind(
            file,
            AlertSection,
            nameof(Anchor),
            PositionCenter,
            new ConfigDescription(
                "Point of the banner placed at the position: TopLeft puts its top left corner there, " +
                "Center its centre, and so on. Changing it barely moves the banner (by its own size at " +
                "most): use Position x and Position y to move the banner on screen.",
                new AcceptableValueList<string>(
                    PositionTopLeft,
                    PositionTopCenter,
                    PositionTopRight,
                    PositionLeft,
                    PositionCenter,
                    PositionRight,
                    PositionBottomLeft,
                    PositionBottomCenter,
                    PositionBottomRight)));

        _positionX = Bind(
            file,
            AlertSection,
            nameof(PositionX),
            50,
            new ConfigDescription(
                "Horizontal position of the anchor: percent of the screen width " +
                "(0 = left edge, 100 = right edge), or pixels from the left edge when the unit is Pixels.",
                new AcceptableValueRange<int>(0, MaxScreenCoordinate)));

        // With the defaults of 50, 5 and Percent, the anchor sits at the horizontal middle, 5
        // percent down from the top. On a 1920 by 1080 screen that is the point 960, 54.
        _positionY = Bind(
            file,
            AlertSection,
            nameof(PositionY),
            5,
            new ConfigDescription(
                "Vertical position of the anchor: percent of the screen height " +
                "(0 = top edge, 100 = bottom edge), or pixels from the top edge when the unit is Pixels.",
                new AcceptableValueRange<int>(0, MaxScreenCoordinate)));

        _positionUnit = Bind(
            file,
            AlertSection,
            nameof(PositionUnit),
            PositionUnitPercent,
            new ConfigDescription(
                "Whether Position x and Position y are percents of the screen or pixels.",
                new AcceptableValueList<string>(PositionUnitPercent, PositionUnitPixels)));

        // Each colour is built from Color32 bytes and cast to Color, which scales every byte to
        // the 0 to 1 range, so FF becomes 1.0. The entry stores the resulting Color.
        _nameColor = Bind(
            file,
            AlertSection,
            nameof(NameColor),
            (Color)new Color32(0xFF, 0xFF, 0xFF, 0xFF),
            "Colour of the creature name, as a RRGGBBAA hex value (FFFFFFFF = opaque white).");

        _starColor = Bind(
            file,
            AlertSection,
            nameof(StarColor),
            (Color)new Color32(0xFF, 0xC5, 0x3B, 0xFF),
            "Colour of the stars, as a RRGGBBAA hex value (FFC53BFF = the default gold).");

        _distanceColor = Bind(
            file,
            AlertSection,
            nameof(DistanceColor),
            (Color)new Color32(0xA8, 0xA8, 0xA8, 0xFF),
            "Colour of the distance, as a RRGGBBAA hex value (A8A8A8FF = light grey).");

        _arrowColor = Bind(
            file,
            AlertSection,
            nameof(ArrowColor),
            (Color)new Color32(0xFF, 0xFF, 0xFF, 0xFF),
            "Colour of the direction arrow, as a RRGGBBAA hex value (FFFFFFFF = opaque white).");

        _showRectangle = Bind(
            file,
            AlertSection,
            nameof(ShowRectangle),
            true,
            "Draw the rectangle behind the banner text. When off, only the text is shown.");

        _rectangleOpacity = Bind(
            file,
            AlertSection,
            nameof(RectangleOpacity),
            65,
            new ConfigDescription(
                "Opacity of the rectangle behind the banner text, in percent: " +
                "0 = invisible, 100 = opaque black. Applied on top of the fade.",
                new AcceptableValueRange<int>(0, 100)));

        _showDistance = Bind(
            file,
            AlertSection,
            nameof(ShowDistance),
            true,
            "Show the live distance to the creature in the banner.");

        // Text outside the placeholders is kept as is. In the default template, a hidden arrow
        // therefore leaves the two spaces that follow it at the start of the banner.
        _bannerFormat = Bind(
            file,
            AlertSection,
            nameof(BannerFormat),
            "{arrow}  {name}  {stars}  {distance}",
            "Template of the banner text. Placeholders: {arrow} direction arrow, {name} creature name, " +
            "{stars} stars, {distance} distance in metres with its parentheses. Each placeholder " +
            "keeps its " +
            "configured colour, and the arrow or the distance renders empty when its setting hides it. " +
            "Any other text is kept as is, so the layout is free, for example " +
            "'{arrow} | {name} {stars} | {distance}'.");

        _showArrow = Bind(
            file,
            AlertSection,
            nameof(ShowArrow),
            true,
            "Show the arrow pointing towards the creature in the banner.");

        _arrowGlyph = Bind(
            file,
            AlertSection,
            nameof(ArrowGlyph),
            "➤",
            "Glyph used for the direction arrow, turned towards the creature. " +
            "It is expected to point straight ahead, so any single character works. " +
            "An empty value shows no arrow.");

        // The default 90 is added to the yaw based rotation; with 0, the glyph turns by the yaw
        // alone.
        _arrowRotationOffset = Bind(
            file,
            AlertSection,
            nameof(ArrowRotationOffset),
            90,
            new ConfigDescription(
                "Degrees added to the arrow rotation: 0 keeps the yaw based rotation, a positive value " +
                "turns the glyph counter-clockwise, a negative one clockwise. Handy for a glyph that does " +
                "not point straight ahead.",
                new AcceptableValueRange<int>(-360, 360)));

        // The range is 1 to 10, default 3. When the queue is full, it keeps the best alerts on the
        // criterion that PreferMostStars selects: most stars, or closest.
        _maxQueuedAlerts = Bind(
            file,
            AlertSection,
            nameof(MaxQueuedAlerts),
            3,
            new ConfigDescription(
                "Maximum number of alerts waiting to be displayed. The best ones on the criterion are kept " +
                "when it is full.",
                new AcceptableValueRange<int>(1, 10)));

        // 0 is a marker for automatic sizing scaled to the screen height, not a size of zero.
        _fontSize = Bind(
            file,
            AlertSection,
            nameof(FontSize),
            0,
            new ConfigDescription(
                "Font size of the banner in pixels. 0 = automatic (scaled to the screen height).",
                new AcceptableValueRange<int>(0, 120)));

        // Ties on the chosen criterion are broken by distance: of two 3 star creatures at 40 m and
        // 25 m, the one at 25 m is shown.
        _preferMostStars = Bind(
            file,
            AlertSection,
            nameof(PreferMostStars),
            false,
            "When several star creatures are detected, show the one with the most stars " +
            "instead of the closest one. Ties are always broken by distance.");

        // Any setting that shapes what gets detected raises DetectionChanged when it changes.
        // Only these five entries relay their changes. Enabled, DebugLogging, ReAlertOnZoneLoad,
        // ScanIntervalSeconds and every Alert section setting raise no DetectionChanged; their
        // readers see a new value only at their next property read.
        _starsMinimum.SettingChanged += OnDetectionChanged;
        _creaturePatterns.SettingChanged += OnDetectionChanged;
        _maxDistance.SettingChanged += OnDetectionChanged;
        _ignoreTamed.SettingChanged += OnDetectionChanged;
        _includeLoadedCreatures.SettingChanged += OnDetectionChanged;
    }

    /// <summary>
    /// Raised once for each changed detection setting, with this config as the sender and no detail
    /// of which setting changed.
    /// </summary>
    public event EventHandler DetectionChanged;

    /// <summary>
    /// Replaces the ConfigEntry sender with this config, so subscribers depend only on PluginConfig
    /// and not on individual entries.
    /// </summary>
    private void OnDetectionChanged(object sender, EventArgs e)
    {
        DetectionChanged?.Invoke(this, EventArgs.Empty);
    }

    public bool Enabled => _enabled.Value;

    public bool DebugLogging => _debugLogging.Value;

    public int StarsMinimum => _starsMinimum.Value;

    public float MaxDistance => _maxDistance.Value;

    public bool IgnoreTamed => _ignoreTamed.Value;

    public bool IncludeLoadedCreatures => _includeLoadedCreatures.Value;

    public bool ReAlertOnZoneLoad => _reAlertOnZoneLoad.Value;

    public float ScanIntervalSeconds => _scanIntervalSeconds.Value;

    public string CreaturePatterns => _creaturePatterns.Value;

    public float DurationSeconds => _durationSeconds.Value;

    /// <summary>
    /// Parsed from the stored string on every read, so an edited value takes effect without
    /// rebinding.
    /// </summary>
    public BannerAnchor Anchor => ParseAnchor(_anchor.Value);

    public int PositionX => _positionX.Value;

    public int PositionY => _positionY.Value;

    /// <summary>
    /// Parsed on every read, like Anchor, with Percent as the fallback.
    /// </summary>
    public PositionUnit PositionUnit => ParseUnit(_positionUnit.Value);

    public bool ShowDistance => _showDistance.Value;

    public string BannerFormat => _bannerFormat.Value;

    public bool ShowArrow => _showArrow.Value;

    public string ArrowGlyph => _arrowGlyph.Value;

    public int ArrowRotationOffset => _arrowRotationOffset.Value;

    public Color NameColor => _nameColor.Value;

    public Color StarColor => _starColor.Value;

    public Color DistanceColor => _distanceColor.Value;

    public Color ArrowColor => _arrowColor.Value;

    public bool ShowRectangle => _showRectangle.Value;

    public int RectangleOpacity => _rectangleOpacity.Value;

    public int MaxQueuedAlerts => _maxQueuedAlerts.Value;

    public int FontSize => _fontSize.Value;

    public bool PreferMostStars => _preferMostStars.Value;

    /// <summary>
    /// Wraps the plain text in a ConfigDescription that has no acceptable values, so entries bound
    /// this way are never range clamped.
    /// </summary>
    private static ConfigEntry<T> Bind<T>(ConfigFile file, string section, string identifier,
        T defaultValue, string description)
    {
        return Bind(file, section, identifier, defaultValue, new ConfigDescription(description));
    }

    private static ConfigEntry<T> Bind<T>(ConfigFile file, string section, string identifier,
        T defaultValue, ConfigDescription description)
    {
        // BepInEx receives ReadableKey of the property name as the key. It keeps a value already
        // present in the file and uses defaultValue only when the key is missing.
        return file.Bind(section, ReadableKey(identifier), defaultValue, description);
    }

    /// <summary>
    ///     Derives the config file key from a code style identifier: "MaxDistance" becomes "Max distance",
    ///     "ArrowGlyph" becomes "Arrow glyph"; the first letter is always upper case.
    /// </summary>
    private static string ReadableKey(string identifier)
    {
        // A null or empty identifier is returned unchanged; the identifier[0] access below needs
        // at least one character.
        if (string.IsNullOrEmpty(identifier))
        {
            return identifier;
        }

        // The capacity leaves room for a few inserted spaces; the builder grows if more are
        // needed.
        var key = new StringBuilder(identifier.Length + 4);
        key.Append(char.ToUpperInvariant(identifier[0]));
        for (var i = 1; i < identifier.Length; i++)
        {
            var character = identifier[i];
            // Every upper case letter after the first starts a new word: "PositionX" becomes
            // "Position x" and "ReAlertOnZoneLoad" becomes "Re alert on zone load". Consecutive
            // capitals each get their own space.
            if (char.IsUpper(character))
            {
                key.Append(' ');
            }

            // Lower casing every later character leaves only the first letter upper case.
            key.Append(char.ToLowerInvariant(character));
        }

        return key.ToString();
    }

    private static BannerAnchor ParseAnchor(string value)
    {
        // A trimmed, case sensitive match: null and "topleft" both fall through to the default
        // case.
        switch (value?.Trim())
        {
            case PositionTopLeft:
                return BannerAnchor.TopLeft;
            case PositionTopCenter:
                return BannerAnchor.TopCenter;
            case PositionTopRight:
                return BannerAnchor.TopRight;
            case PositionLeft:
                return BannerAnchor.Left;
            case PositionCenter:
                return BannerAnchor.Center;
            case PositionRight:
                return BannerAnchor.Right;
            case PositionBottomLeft:
                return BannerAnchor.BottomLeft;
            case PositionBottomCenter:
                return BannerAnchor.BottomCenter;
            case PositionBottomRight:
                return BannerAnchor.BottomRight;
            default:
                // Center is also the bound default, so an unknown value behaves like an untouched
                // setting.
                return BannerAnchor.Center;
        }
    }

    private static PositionUnit ParseUnit(string value)
    {
        // Only "Pixels", with that exact case after trimming, selects pixels; null, "pixels" and
        // any other value give Percent.
        return value?.Trim() == PositionUnitPixels ? PositionUnit.Pixels : PositionUnit.Percent;
    }
}
