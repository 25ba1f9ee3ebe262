/*
 * Tags each report as a fresh spawn or as a creature that was already loaded.
 */
namespace CreatureStarAlert.Detection;

/// <summary>
///     Why a creature is reported: just spawned, or found already loaded when entering a zone.
/// </summary>
public enum AlertReason
{
    Spawn,
    Loaded,
}
