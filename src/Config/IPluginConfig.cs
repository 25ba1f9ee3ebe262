using UnityEngine;

namespace CreatureStarAlert.Config;

/// <summary>
/// What detection needs.
/// </summary>
public interface IDetectionConfig : IAlertPriorityConfig
{
  /// <summary>Master switch of the alerts.</summary>
  bool Enabled { get; }

  /// <summary>Whether to log every detection decision. Verbose, intended for investigation.</summary>
  bool DebugLogging { get; }

  /// <summary>Minimal number of stars required to raise an alert.</summary>
  int StarsMinimum { get; }

  /// <summary>Maximum distance between the player and the creature, in metres. 0 = no filter.</summary>
  float MaxDistance { get; }

  /// <summary>Whether to ignore tamed creatures (their tamed children inherit the stars).</summary>
  bool IgnoreTamed { get; }

  /// <summary>Whether creatures loaded when entering a zone also raise an alert.</summary>
  bool IncludeLoadedCreatures { get; }

  /// <summary>
  /// Whether a creature leaving the detection radius (unloaded by the game) is forgotten, so
  /// that entering the radius again raises a new alert.
  /// </summary>
  bool ReAlertOnZoneLoad { get; }

  /// <summary>Seconds between two scans of the loaded zones.</summary>
  float ScanIntervalSeconds { get; }
}

/// <summary>
/// What the alert queue needs to pick the creature to show.
/// </summary>
public interface IAlertPriorityConfig
{
  /// <summary>
  /// Whether the queue prefers the alert with the most stars (then the closest one) instead of
  /// the closest one (then the most stars).
  /// </summary>
  bool PreferMostStars { get; }
}

/// <summary>
/// What the banner display needs. Extends the queue's priority setting.
/// </summary>
public interface IBannerConfig : IAlertPriorityConfig
{
  /// <summary>Seconds the banner stays on screen. 0 = until the creature disappears.</summary>
  float DurationSeconds { get; }

  /// <summary>Point of the banner placed at the position.</summary>
  BannerAnchor Anchor { get; }

  /// <summary>Horizontal position of the anchor, as a percent of the screen width or in pixels.</summary>
  int PositionX { get; }

  /// <summary>Vertical position of the anchor, as a percent of the screen height or in pixels.</summary>
  int PositionY { get; }

  /// <summary>Whether the position is a percent of the screen or plain pixels.</summary>
  PositionUnit PositionUnit { get; }

  /// <summary>Whether the distance is shown on the banner.</summary>
  bool ShowDistance { get; }

  /// <summary>Colour of the creature name.</summary>
  Color NameColor { get; }

  /// <summary>Colour of the stars.</summary>
  Color StarColor { get; }

  /// <summary>Colour of the distance.</summary>
  Color DistanceColor { get; }

  /// <summary>Whether a rectangle is drawn behind the banner text.</summary>
  bool ShowRectangle { get; }

  /// <summary>Opacity of the rectangle, in percent. 0 = invisible, 100 = opaque black.</summary>
  int RectangleOpacity { get; }

  /// <summary>Maximal number of alerts waiting to be displayed.</summary>
  int MaxQueuedAlerts { get; }

  /// <summary>Font size in pixels. 0 = automatic, derived from the screen height.</summary>
  int FontSize { get; }
}

/// <summary>
/// What the creature name filter needs.
/// </summary>
public interface ICreatureFilterConfig
{
  /// <summary>Comma separated list of the creatures to consider, with wildcard support.</summary>
  string CreaturePatterns { get; }
}
