/*
 * Holds the alerts waiting for the banner: at most MaxQueuedAlerts, dropping the worst when full,
 * and hands out the best next. PreferMostStars off ranks closest first, ties by most stars; on, most
 * stars first, ties by closest. Distances are read live. Alerts of creatures that are gone are
 * skipped.
 */
using System.Collections.Generic;
using CreatureStarAlert.Config;

namespace CreatureStarAlert.Detection;

/// <summary>
///     The alerts waiting to be shown, best first.
/// </summary>
public sealed class AlertQueue : IAlertSink
{
    private readonly IBannerConfig _config;
    private readonly List<CreatureAlert> _alerts = new();

    public AlertQueue(IBannerConfig config) => _config = config;

    public void Enqueue(CreatureAlert alert)
    {
        _alerts.Add(alert);
        Rank();
        while (_alerts.Count > _config.MaxQueuedAlerts)
        {
            _alerts.RemoveAt(_alerts.Count - 1);
        }
    }

    /// <summary>
    ///     Removes and returns the best waiting alert, or null when none is left.
    /// </summary>
    public CreatureAlert TakeNext()
    {
        Rank();
        if (_alerts.Count == 0)
        {
            return null;
        }

        var next = _alerts[0];
        _alerts.RemoveAt(0);
        return next;
    }

    /// <summary>
    ///     Drops the alerts whose creature is gone and sorts the others, best first.
    /// </summary>
    private void Rank()
    {
        _alerts.RemoveAll(alert => !alert.IsAvailable);
        _alerts.Sort((x, y) =>
        {
            var byDistance = x.Distance.CompareTo(y.Distance);
            var byStars = y.Stars.CompareTo(x.Stars);
            return _config.PreferMostStars
                ? byStars != 0 ? byStars : byDistance
                : byDistance != 0 ? byDistance : byStars;
        });
    }
}
