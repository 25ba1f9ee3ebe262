/*
 * Stand-in for the BepInEx loader's settings file: reads the [Section] / Key = value lines already
 * in the file, binds typed entries to them (bool, int, float, string, Color as RRGGBBAA hex), clamps
 * range values, writes every entry with its description, and re-reads the file while the game runs
 * as the loader does when the file is edited, raising SettingChanged for each changed entry.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine;

namespace BepInEx.Configuration;

/// <summary>
///     A settings file of <c>[Section]</c> headers and <c>Key = value</c> lines.
/// </summary>
public class ConfigFile
{
    private readonly List<ConfigEntryBase> _entries = new();
    private Dictionary<(string Section, string Key), string> _stored;

    public ConfigFile(string configPath, bool saveOnInit)
    {
        ConfigFilePath = configPath;
        _stored = Read();
        if (saveOnInit)
        {
            Save();
        }
    }

    public string ConfigFilePath { get; }

    /// <summary>
    ///     Returns an entry holding the value stored in the file, or the default when there is none
    ///     or it does not read as a <typeparamref name="T"/>.
    /// </summary>
    public ConfigEntry<T> Bind<T>(string section, string key, T defaultValue, ConfigDescription configDescription = null)
    {
        var entry = new ConfigEntry<T>(section, key, defaultValue, configDescription ?? new ConfigDescription(""));
        if (_stored.TryGetValue((section, key), out var text))
        {
            entry.SetSerializedValue(text);
        }

        _entries.Add(entry);
        Save();
        return entry;
    }

    /// <summary>
    ///     Reads the file again and sets every bound entry to the value it now stores.
    /// </summary>
    public void Reload()
    {
        _stored = Read();
        foreach (var entry in _entries)
        {
            if (_stored.TryGetValue((entry.Section, entry.Key), out var text))
            {
                entry.SetSerializedValue(text);
            }
        }
    }

    public void Save()
    {
        var text = new StringBuilder();
        foreach (var section in _entries.GroupBy(entry => entry.Section))
        {
            text.AppendLine($"[{section.Key}]").AppendLine();
            foreach (var entry in section)
            {
                text.AppendLine($"## {entry.Description.Description}")
                    .AppendLine($"{entry.Key} = {entry.GetSerializedValue()}")
                    .AppendLine();
            }
        }

        Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(ConfigFilePath)));
        File.WriteAllText(ConfigFilePath, text.ToString());
    }

    private Dictionary<(string Section, string Key), string> Read()
    {
        var stored = new Dictionary<(string Section, string Key), string>();
        if (!File.Exists(ConfigFilePath))
        {
            return stored;
        }

        var section = "";
        foreach (var line in File.ReadAllLines(ConfigFilePath).Select(line => line.Trim()))
        {
            var equals = line.IndexOf('=');
            if (line.StartsWith("[") && line.EndsWith("]"))
            {
                section = line.Substring(1, line.Length - 2).Trim();
            }
            else if (!line.StartsWith("#") && equals > 0)
            {
                stored[(section, line.Substring(0, equals).Trim())] = line.Substring(equals + 1).Trim();
            }
        }

        return stored;
    }
}

/// <summary>
///     The help text of a setting and the values it accepts.
/// </summary>
public sealed class ConfigDescription
{
    public ConfigDescription(string description, AcceptableValueBase acceptableValues = null)
    {
        Description = description;
        AcceptableValues = acceptableValues;
    }

    public string Description { get; }

    public AcceptableValueBase AcceptableValues { get; }
}

/// <summary>
///     Restricts the values of a setting.
/// </summary>
public abstract class AcceptableValueBase
{
    public virtual object Clamp(object value) => value;
}

/// <summary>
///     A range: a value outside it is moved to the nearest bound.
/// </summary>
public sealed class AcceptableValueRange<T> : AcceptableValueBase where T : IComparable
{
    public AcceptableValueRange(T minValue, T maxValue)
    {
        MinValue = minValue;
        MaxValue = maxValue;
    }

    public T MinValue { get; }

    public T MaxValue { get; }

    public override object Clamp(object value) =>
        MinValue.CompareTo(value) > 0 ? MinValue : MaxValue.CompareTo(value) < 0 ? MaxValue : value;
}

/// <summary>
///     The values a setting offers; a value off the list is kept for its reader to interpret.
/// </summary>
public sealed class AcceptableValueList<T> : AcceptableValueBase
{
    public AcceptableValueList(params T[] acceptableValues) => AcceptableValues = acceptableValues;

    public T[] AcceptableValues { get; }
}

/// <summary>
///     One setting of a file, whatever its type.
/// </summary>
public abstract class ConfigEntryBase
{
    protected ConfigEntryBase(string section, string key, ConfigDescription description)
    {
        Section = section;
        Key = key;
        Description = description;
    }

    public string Section { get; }

    public string Key { get; }

    public ConfigDescription Description { get; }

    public abstract string GetSerializedValue();

    /// <summary>
    ///     Sets the value from its text in the file; text that does not read as the type is ignored.
    /// </summary>
    public abstract void SetSerializedValue(string value);
}

/// <summary>
///     One typed setting; setting its value raises SettingChanged when the value changes.
/// </summary>
public sealed class ConfigEntry<T> : ConfigEntryBase
{
    private T _value;

    internal ConfigEntry(string section, string key, T defaultValue, ConfigDescription description)
        : base(section, key, description) => _value = Clamp(defaultValue);

    public event EventHandler SettingChanged;

    public T Value
    {
        get => _value;
        set
        {
            value = Clamp(value);
            if (Equals(_value, value))
            {
                return;
            }

            _value = value;
            SettingChanged?.Invoke(this, EventArgs.Empty);
        }
    }

    public override string GetSerializedValue() => _value switch
    {
        Color color => $"{Byte(color.r):X2}{Byte(color.g):X2}{Byte(color.b):X2}{Byte(color.a):X2}",
        bool flag => flag ? "true" : "false",
        IFormattable number => number.ToString(null, CultureInfo.InvariantCulture),
        _ => _value?.ToString() ?? "",
    };

    public override void SetSerializedValue(string value)
    {
        var invariant = CultureInfo.InvariantCulture;
        object parsed = typeof(T) switch
        {
            var type when type == typeof(string) => value,
            var type when type == typeof(bool) => bool.TryParse(value, out var flag) ? flag : null,
            var type when type == typeof(int) => int.TryParse(value, NumberStyles.Integer, invariant, out var whole) ? whole : null,
            var type when type == typeof(float) => float.TryParse(value, NumberStyles.Float, invariant, out var real) ? real : null,
            var type when type == typeof(Color) => value.Length == 8 && uint.TryParse(value, NumberStyles.HexNumber, invariant, out var rgba)
                ? (Color)new Color32((byte)(rgba >> 24), (byte)(rgba >> 16), (byte)(rgba >> 8), (byte)rgba)
                : null,
            _ => null,
        };
        if (parsed is T typed)
        {
            Value = typed;
        }
    }

    private T Clamp(T value) =>
        Description.AcceptableValues == null ? value : (T)Description.AcceptableValues.Clamp(value);

    private static byte Byte(float channel) => (byte)Math.Round(Math.Max(0f, Math.Min(1f, channel)) * 255f);
}
