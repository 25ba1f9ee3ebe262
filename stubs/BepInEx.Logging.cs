/*
 * Stand-in for the BepInEx loader's log source: writes each line to the console, as the loader's
 * console does.
 */
using System;

namespace BepInEx.Logging;

/// <summary>
///     A named source of log lines.
/// </summary>
public class ManualLogSource
{
    public ManualLogSource(string sourceName) => SourceName = sourceName;

    public string SourceName { get; }

    public void LogInfo(object data) => Console.WriteLine($"[Info   :{SourceName}] {data}");
}
