using System.Collections.Generic;
using BepInEx.Logging;
using CreatureStarAlert.Config;
using UnityEngine;

namespace CreatureStarAlert.Detection;

/// <summary>
///     Decides whether a creature already triggered an alert, across scans and zone loads.
/// </summary>
public interface IAlertManager
{
    /// <summary>
    ///     Evaluates a star creature. Returns why it did or did not alert.
    ///     The caller is responsible for actually showing the alert when the value is
    ///     <see cref="AlertOutcome.Alerted"/>.
    /// </summary>
    AlertOutcome Report(Character character, AlertReason reason);

    /// <summary>
    ///     Forgets every known creature, for example when a new world session starts.
    /// </summary>
    void Reset();

    /// <summary>
    ///     Forgets the known creatures that are missing from <paramref name="relevantCreatures"/>.
    /// </summary>
    void ForgetUnavailable(IEnumerable<ZDOID> relevantCreatures);
}
