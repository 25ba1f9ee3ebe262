/*
 * Decides whether a reported creature raises an alert, checking in the order of AlertOutcome, and
 * remembers the ZDOIDs it alerted so that a creature is announced once until it is forgotten. With
 * DebugLogging on, each decision goes to the plug-in's log.
 */
using System.Collections.Generic;
using BepInEx.Logging;
using CreatureStarAlert.Config;

namespace CreatureStarAlert.Detection;

/// <summary>
///     The detection engine: settings, name filter and the creatures already alerted.
/// </summary>
public sealed class AlertManager : IAlertManager
{
    private readonly IDetectionConfig _config;
    private readonly ICreatureFilter _filter;
    private readonly ManualLogSource _logger;
    private readonly HashSet<ZDOID> _alerted = new();

    public AlertManager(IDetectionConfig config, ICreatureFilter filter, ManualLogSource logger)
    {
        _config = config;
        _filter = filter;
        _logger = logger;
    }

    public AlertOutcome Report(Character character, AlertReason reason)
    {
        var prefabName = Utils.GetPrefabName(character.gameObject);
        var outcome = Decide(character, reason, prefabName);
        if (_config.DebugLogging)
        {
            _logger.LogInfo($"{reason} {prefabName} {character.GetZDOID()} " +
                $"({character.GetLevel() - 1} stars): {outcome}");
        }

        return outcome;
    }

    public void Reset() => _alerted.Clear();

    public void ForgetUnavailable(IEnumerable<ZDOID> relevantCreatures) => _alerted.IntersectWith(relevantCreatures);

    private AlertOutcome Decide(Character character, AlertReason reason, string prefabName)
    {
        if (!_config.Enabled || (reason == AlertReason.Loaded && !_config.IncludeLoadedCreatures))
        {
            return AlertOutcome.Disabled;
        }

        if (character.GetLevel() - 1 < _config.StarsMinimum
            || (_config.IgnoreTamed && character.IsTamed())
            || !(_filter.IsWatched(prefabName)
                 || _filter.IsWatched(Localization.instance.Localize(character.m_name))))
        {
            return AlertOutcome.NotWatched;
        }

        if (!CreatureAlert.IsInRange(character, _config.MaxDistance))
        {
            return AlertOutcome.OutOfRange;
        }

        return _alerted.Add(character.GetZDOID()) ? AlertOutcome.Alerted : AlertOutcome.AlreadyAlerted;
    }
}
