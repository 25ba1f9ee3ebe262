using System.Collections.Generic;

namespace CreatureStarAlert.Detection;

/// <summary>
/// Why a star creature is reported: a fresh spawn, or a creature already there when the zone
/// is loaded.
/// </summary>
public enum AlertReason
{
  Spawn,
  Loaded
}

/// <summary>
/// Result of a report, which lets the caller know why no alert was emitted.
/// </summary>
public enum AlertOutcome
{
  /// <summary>
  /// Each outcome other than Alerted means no alert was emitted; its name tells which check stopped
  /// the report.
  /// </summary>
  Disabled,
  NotWatched,
  OutOfRange,
  AlreadyAlerted,
  Alerted
}

/// <summary>
/// Receives the alerts to display.
/// </summary>
public interface IAlertSink
{
  void Enqueue(CreatureAlert alert);
}

/// <summary>
/// Test of the monitored creature names.
/// </summary>
public interface ICreatureFilter
{
  bool IsWatched(string creatureName);
}

/// <summary>
/// Contract of the detection engine.
/// </summary>
public interface IAlertManager
{
  AlertOutcome Report(Character character, AlertReason reason);
  void Reset();
  void ForgetUnavailable(IEnumerable<ZDOID> relevantCreatures);
}
