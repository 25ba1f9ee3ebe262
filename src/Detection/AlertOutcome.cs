/*
 * Lists the outcomes of evaluating one creature; only Alerted lets the caller announce the alert.
 */
namespace CreatureStarAlert.Detection;

/// <summary>
///     Why a creature did or did not raise an alert.
/// </summary>
public enum AlertOutcome
{
    Disabled,
    NotWatched,
    OutOfRange,
    AlreadyAlerted,

    /// <summary>
    ///     The alert was accepted: the caller can announce it.
    /// </summary>
    Alerted,
}
