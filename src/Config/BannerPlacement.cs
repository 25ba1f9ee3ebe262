using UnityEngine;

namespace CreatureStarAlert.Config;

/// <summary>
/// Where on the screen the banner is placed.
/// </summary>
public enum BannerAnchor
{
  /// <summary>
  /// The config stores the anchor by name, so reordering these members leaves saved settings
  /// unaffected.
  /// </summary>
  TopLeft,
  TopCenter,
  TopRight,
  Left,
  Center,
  Right,
  BottomLeft,
  BottomCenter,
  BottomRight
}

/// <summary>
/// Unit of the banner position: a share of the screen or plain pixels.
/// </summary>
public enum PositionUnit
{
  Percent,
  Pixels
}
