/*
 * Declares the sink that collects the alerts a scan raises, in report order.
 */
namespace CreatureStarAlert.Detection;

/// <summary>
///     Receives the alerts raised during a scan, in the order they are reported.
/// </summary>
public interface IAlertSink
{
    void Enqueue(CreatureAlert alert);
}
