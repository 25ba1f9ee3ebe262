/*
 * Declares the name test that decides which creatures are watched, either by a pattern match or by
 * watching every creature.
 */
namespace CreatureStarAlert.Detection;

public interface ICreatureFilter
{
    /// <summary>
    ///     True when the creature should be watched, either because its name matches one of the
    ///     filter patterns, or because the filter watches every creature.
    /// </summary>
    bool IsWatched(string creatureName);
}
