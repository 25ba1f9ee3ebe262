/*
 * One alert waiting for or shown on the banner: the creature, its display name, its stars and why it
 * was reported. Its distance is read live from the local player.
 */
using UnityEngine;

namespace CreatureStarAlert.Detection;

/// <summary>
///     A star creature to announce.
/// </summary>
public sealed class CreatureAlert
{
    public CreatureAlert(Character character, string displayName, int stars, AlertReason reason)
    {
        Character = character;
        DisplayName = displayName;
        Stars = stars;
        Reason = reason;
    }

    public Character Character { get; }

    public string DisplayName { get; }

    public int Stars { get; }

    public AlertReason Reason { get; }

    /// <summary>
    ///     Metres from the local player, now.
    /// </summary>
    public float Distance => DistanceFromLocalPlayer(Character);

    /// <summary>
    ///     False once the creature is unloaded (destroyed) or dead.
    /// </summary>
    public bool IsAvailable => Character != null && !Character.IsDead();

    public static float DistanceFromLocalPlayer(Character character) =>
        Vector3.Distance(Player.m_localPlayer.transform.position, character.transform.position);

    /// <summary>
    ///     True when the creature is within <paramref name="maxDistance"/> metres of the local player,
    ///     or always when it is 0, which switches the distance filter off.
    /// </summary>
    public static bool IsInRange(Character character, float maxDistance) =>
        maxDistance <= 0f || DistanceFromLocalPlayer(character) <= maxDistance;
}
