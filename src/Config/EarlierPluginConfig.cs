/*
 * Binds every plugin setting to a BepInEx ConfigFile in the constructor and keeps the entries
 * private behind typed read-only properties, so the rest of the plugin sees only plain values.
 * Each property reads the entry's current Value on every access, so edits made while the game runs
 * show up on the next read. The anchor and unit settings are stored as strings and parsed on each
 * read, falling back to Center and Percent for text they don't recognise. Changes to five
 * detection settings are funnelled into a single DetectionChanged event, while the other settings
 * are only picked up when next read.
 */
using System;
using BepInEx.Configuration;
using CreatureStarAlert.Config;
using UnityEngine;

namespace CreatureStarAlert.Config;

/// <summary>
/// Typed access to the plugin configuration. All <see cref="ConfigEntry{T}"/> live here; the
/// rest of the code only reads the typed properties.
/// </summary>
public sealed class PluginConfig : IDetectionConfig, IAlertPriorityConfig, ICreatureFilterConfig,
  IBannerConfig
{
  /// <summary>
  /// Section names group the keys in the config file, and BepInEx identifies an entry by section
  /// plus key, so moving a setting to another section makes it start again from its default.
  /// </summary>
  private const string GeneralSection = "General";
  private const string DetectionSection = "Detection";
  private const string AlertSection = "Alert";

  /// <summary>
  /// The anchor strings serve both as the AcceptableValueList offered to the user and as the case
  /// labels in ParseAnchor, so the two can't drift apart; they spell the BannerAnchor member names.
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
  /// Unit strings shared by the acceptable-value list of the unit setting and by ParseUnit.
  /// </summary>
  private const string PositionUnitPercent = "Percent";
  private const string PositionUnitPixels = "Pixels";

  // No screen reaches these values: they're the ceiling of the position sliders.
  private const int MaxScreenCoordinate = 10000;

  // The game unloads creatures well before this distance from the player, so a larger
  // detection radius could never matter.
  private const float MaxLoadedCreatureDistance = 500f;

  /// <summary>
  /// One entry per setting, grouped as General, Detection, then Alert; all are assigned once in the
  /// constructor and never replaced.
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
  private readonly ConfigEntry<int> _maxQueuedAlerts;
  private readonly ConfigEntry<int> _fontSize;
  private readonly ConfigEntry<bool> _preferMostStars;

  /// <summary>
  /// Keys come from nameof on the matching property, passed through ReadableKey, so renaming a
  /// property also renames its key in the file (PositionX becomes "Position x").
  /// </summary>
  public PluginConfig(ConfigFile file)
  {
    _enabled = Bind(file, GeneralSection, nameof(Enabled), true,
      "Enable the creature star alerts.");
    _debugLogging = Bind(file, GeneralSection, nameof(DebugLogging), false,
      "Log every detection decision. Verbose, intended for troubleshooting only.");

    // Stars are limited to 0 through 9, and the default of 2 alerts for creatures with two stars
    // or more.
    _starsMinimum = Bind(file, DetectionSection, nameof(StarsMinimum), 2,
      new ConfigDescription("Minimum number of stars required to raise an alert (2 = 2 stars and above).", new AcceptableValueRange<int>(0, 9)));
    _creaturePatterns = Bind(file, DetectionSection, nameof(CreaturePatterns), "*",
      "Comma separated list of creatures to watch. Accepts the prefab name (for example 'Moose') or the localised display name. Supports the '*' wildcard and is case insensitive. '*' watches every creature.");
    // The upper bound is MaxLoadedCreatureDistance, and 0 is read by detection as no distance
    // filter at all rather than as a zero radius.
    _maxDistance = Bind(file, DetectionSection, nameof(MaxDistance), 100f,
      new ConfigDescription("Maximum distance in metres between the player and the creature for an alert. 0 = no distance filter: every creature the game has loaded is considered. The game unloads zones and their creatures beyond its simulation distance (about 200 m with the default settings), so the setting stops at 500 m: a larger value could never make a difference.", new AcceptableValueRange<float>(0f, MaxLoadedCreatureDistance)));
    _ignoreTamed = Bind(file, DetectionSection, nameof(IgnoreTamed), true,
      "Ignore tamed creatures: they never raise an alert. Their tamed offspring inherit their stars, so a farm would otherwise keep the banner busy.");
    _includeLoadedCreatures = Bind(file, DetectionSection, nameof(IncludeLoadedCreatures), true,
      "Also alert for star creatures found when entering or loading a zone, not only on fresh spawns.");
    _reAlertOnZoneLoad = Bind(file, DetectionSection, nameof(ReAlertOnZoneLoad), true,
      "Forget the alert of a creature when it unloads or leaves the detection radius, so appearing again raises a new alert. When false, each creature is only alerted once per world session.");
    _scanIntervalSeconds = Bind(file, DetectionSection, nameof(ScanIntervalSeconds), 3f,
      new ConfigDescription("How often, in seconds, loaded zones are scanned for star creatures.", new AcceptableValueRange<float>(0.25f, 30f)));

    // Zero is a special value here, meaning the banner stays until its creature goes away, so the
    // range starts at 0 instead of at a small positive duration.
    _durationSeconds = Bind(file, AlertSection, nameof(DurationSeconds), 0f,
      new ConfigDescription("How long the banner stays on screen, in seconds. 0 = keep it on screen until the creature is unloaded or dies.", new AcceptableValueRange<float>(0f, 120f)));
    // Stored as a string limited to the nine anchor names; the default is Center.
    _anchor = Bind(file, AlertSection, nameof(Anchor), PositionCenter, new ConfigDescription("Point of the banner placed at the position: TopLeft puts its top left corner there, Center its centre, and so on. Changing it barely moves the banner (by its own size at most): use Position x and Position y to move the banner on screen.", new AcceptableValueList<string>(
      PositionTopLeft, PositionTopCenter, PositionTopRight, PositionLeft, PositionCenter,
      PositionRight, PositionBottomLeft, PositionBottomCenter, PositionBottomRight)));
    _positionX = Bind(file, AlertSection, nameof(PositionX), 50,
      new ConfigDescription("Horizontal position of the anchor: percent of the screen width (0 = left edge, 100 = right edge), or pixels from the left edge when the unit is Pixels.", new AcceptableValueRange<int>(0, MaxScreenCoordinate)));
    _positionY = Bind(file, AlertSection, nameof(PositionY), 5,
      new ConfigDescription("Vertical position of the anchor: percent of the screen height (0 = top edge, 100 = bottom edge), or pixels from the top edge when the unit is Pixels.", new AcceptableValueRange<int>(0, MaxScreenCoordinate)));
    _positionUnit = Bind(file, AlertSection, nameof(PositionUnit), PositionUnitPercent,
      new ConfigDescription("Whether Position x and Position y are percents of the screen or pixels.", new AcceptableValueList<string>(PositionUnitPercent, PositionUnitPixels)));
    // Defaults are written as byte Color32 values and cast to Color, which scales each channel to
    // 0..1 (255 becomes 1, 197 about 0.773), matching the hex shown in each description.
    _nameColor = Bind(file, AlertSection, nameof(NameColor), (Color)new Color32(255, 255, 255, 255),
      "Colour of the creature name, as a RRGGBBAA hex value (FFFFFFFF = opaque white).");
    _starColor = Bind(file, AlertSection, nameof(StarColor), (Color)new Color32(255, 197, 59, 255),
      "Colour of the stars, as a RRGGBBAA hex value (FFC53BFF = the default gold).");
    _distanceColor = Bind(file, AlertSection, nameof(DistanceColor), (Color)new Color32(168, 168, 168, 255),
      "Colour of the distance, as a RRGGBBAA hex value (A8A8A8FF = light grey).");
    _showRectangle = Bind(file, AlertSection, nameof(ShowRectangle), true,
      "Draw the rectangle behind the banner text. When off, only the text is shown.");
    _rectangleOpacity = Bind(file, AlertSection, nameof(RectangleOpacity), 65,
      new ConfigDescription("Opacity of the rectangle behind the banner text, in percent: 0 = invisible, 100 = opaque black. Applied on top of the fade.", new AcceptableValueRange<int>(0, 100)));
    _showDistance = Bind(file, AlertSection, nameof(ShowDistance), true,
      "Show the live distance to the creature in the banner.");
    // At least one slot is kept, so the queue can never be configured to hold nothing.
    _maxQueuedAlerts = Bind(file, AlertSection, nameof(MaxQueuedAlerts), 3,
      new ConfigDescription("Maximum number of alerts waiting to be displayed. The best ones on the criterion are kept when it is full.", new AcceptableValueRange<int>(1, 10)));
    // Zero selects automatic sizing from the screen height; any other value up to 120 is taken as
    // pixels.
    _fontSize = Bind(file, AlertSection, nameof(FontSize), 0,
      new ConfigDescription("Font size of the banner in pixels. 0 = automatic (scaled to the screen height).", new AcceptableValueRange<int>(0, 120)));
    _preferMostStars = Bind(file, AlertSection, nameof(PreferMostStars), false,
      "When several star creatures are detected, show the one with the most stars instead of the closest one. Ties are always broken by distance.");

    // Only these five entries are wired to DetectionChanged; ReAlertOnZoneLoad,
    // ScanIntervalSeconds and the Alert settings raise no event and are read again on their next
    // use.
    _starsMinimum.SettingChanged += OnDetectionChanged;
    _creaturePatterns.SettingChanged += OnDetectionChanged;
    _maxDistance.SettingChanged += OnDetectionChanged;
    _ignoreTamed.SettingChanged += OnDetectionChanged;
    _includeLoadedCreatures.SettingChanged += OnDetectionChanged;
  }

  /// <summary>Raised when a setting that changes which creatures are detected changes.</summary>
  public event EventHandler DetectionChanged;

  /// <summary>
  /// Re-raises any of the subscribed changes with this object as sender and empty arguments, so
  /// listeners learn that detection settings changed but not which one; the null-conditional call
  /// copes with having no subscribers.
  /// </summary>
  private void OnDetectionChanged(object sender, EventArgs e)
  {
    DetectionChanged?.Invoke(this, EventArgs.Empty);
  }

  /// <summary>
  /// Each property returns the entry's live Value without caching.
  /// </summary>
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
  /// Parsed on every access, so a hand-edited value that matches no name reads as Center rather
  /// than failing.
  /// </summary>
  public BannerAnchor Anchor => ParseAnchor(_anchor.Value);
  public int PositionX => _positionX.Value;
  public int PositionY => _positionY.Value;
  public PositionUnit PositionUnit => ParseUnit(_positionUnit.Value);
  public bool ShowDistance => _showDistance.Value;
  public Color NameColor => _nameColor.Value;
  public Color StarColor => _starColor.Value;
  public Color DistanceColor => _distanceColor.Value;
  public bool ShowRectangle => _showRectangle.Value;
  public int RectangleOpacity => _rectangleOpacity.Value;
  public int MaxQueuedAlerts => _maxQueuedAlerts.Value;
  public int FontSize => _fontSize.Value;
  public bool PreferMostStars => _preferMostStars.Value;

  /// <summary>
  /// Convenience overload for settings without a value range: wraps the plain text in a
  /// ConfigDescription with no acceptable values and delegates to the other overload.
  /// </summary>
  private static ConfigEntry<T> Bind<T>(ConfigFile file, string section, string identifier,
    T defaultValue, string description)
  {
    return Bind(file, section, identifier, defaultValue,
      new ConfigDescription(description));
  }

  /// <summary>
  /// Every setting is bound through here, so all keys go through the same conversion.
  /// </summary>
  private static ConfigEntry<T> Bind<T>(ConfigFile file, string section, string identifier,
    T defaultValue, ConfigDescription description)
  {
    // Identifiers stay in the pascal case the code uses everywhere (Anchor, PositionUnit, ...);
    // the config key is converted to the readable form written in the config file.
    return file.Bind(section, ReadableKey(identifier), defaultValue, description);
  }

  /// <summary>
  /// Converts an identifier (<c>PositionX</c>) to the readable form used in the config file
  /// (<c>Position x</c>). Each uppercase letter after the first becomes a space followed by
  /// its lowercase form.
  /// </summary>
  private static string ReadableKey(string identifier)
  {
    // Null or empty identifiers are returned unchanged instead of failing on identifier[0].
    if (string.IsNullOrEmpty(identifier)) return identifier;

    // The extra four characters are an initial capacity guess for the inserted spaces; the builder
    // grows if an identifier has more capitals. Example: "MaxQueuedAlerts" gives "Max queued
    // alerts".
    var key = new System.Text.StringBuilder(identifier.Length + 4);
    key.Append(char.ToUpperInvariant(identifier[0]));
    for (var i = 1; i < identifier.Length; i++)
    {
      var c = identifier[i];
      // Consecutive capitals each get their own space, so "ABc" would become "A bc".
      if (char.IsUpper(c)) key.Append(' ');
      key.Append(char.ToLowerInvariant(c));
    }
    return key.ToString();
  }

  private static BannerAnchor ParseAnchor(string value)
  {
    // Trimming tolerates spaces around a hand-typed value and null goes to the default, but the
    // match is case-sensitive: "topleft" falls through to Center.
    switch (value?.Trim())
    {
      case PositionTopLeft: return BannerAnchor.TopLeft;
      case PositionTopCenter: return BannerAnchor.TopCenter;
      case PositionTopRight: return BannerAnchor.TopRight;
      case PositionLeft: return BannerAnchor.Left;
      case PositionCenter: return BannerAnchor.Center;
      case PositionRight: return BannerAnchor.Right;
      case PositionBottomLeft: return BannerAnchor.BottomLeft;
      case PositionBottomCenter: return BannerAnchor.BottomCenter;
      case PositionBottomRight: return BannerAnchor.BottomRight;
      default: return BannerAnchor.Center;
    }
  }

  private static PositionUnit ParseUnit(string value)
  {
    // Only the exact text "Pixels" after trimming selects Pixels; anything else, including null or
    // "pixels", reads as Percent.
    return value?.Trim() == PositionUnitPixels
      ? PositionUnit.Pixels
      : PositionUnit.Percent;
  }
}
