/*
 * Stand-in for the BepInEx plug-in loader (BepInEx 5), which no registry serves: the plug-in
 * attribute, the paths the host sets and the plug-in base class with its settings file and logger.
 */
using System;
using System.IO;
using System.Reflection;
using BepInEx.Configuration;
using BepInEx.Logging;
using UnityEngine;

namespace BepInEx;

/// <summary>
///     Names a plug-in; its GUID names the settings file.
/// </summary>
[AttributeUsage(AttributeTargets.Class)]
public sealed class BepInPlugin : Attribute
{
    public BepInPlugin(string GUID, string Name, string Version)
    {
        this.GUID = GUID;
        this.Name = Name;
        this.Version = Version;
    }

    public string GUID { get; }

    public string Name { get; }

    public string Version { get; }
}

/// <summary>
///     Folders of the game install; the host sets them before it starts a plug-in.
/// </summary>
public static class Paths
{
    public static string ConfigPath { get; set; } = Path.Combine("BepInEx", "config");
}

/// <summary>
///     Base of every plug-in: gives it its settings file and its logger when it is created.
/// </summary>
public abstract class BaseUnityPlugin : MonoBehaviour
{
    protected BaseUnityPlugin()
    {
        var info = GetType().GetCustomAttribute<BepInPlugin>();
        Config = new ConfigFile(Path.Combine(Paths.ConfigPath, info.GUID + ".cfg"), true);
        Logger = new ManualLogSource(info.Name);
    }

    public ConfigFile Config { get; }

    protected ManualLogSource Logger { get; }
}
