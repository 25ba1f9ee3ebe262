/*
 * Stand-in for the game's own assembly, which no registry serves: the characters, the local player,
 * their network ids, the localisation and the prefab name helper, in the global namespace as in the
 * game. The level, tamed and dead state and the id, which the game keeps in a creature's network
 * object, are plain fields that the host sets.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine;

public class Character : MonoBehaviour
{
    private static readonly List<Character> s_characters = new();
    private static uint s_lastId;

    /// <summary>A localisation token such as <c>$enemy_troll</c>.</summary>
    public string m_name = "";

    public int m_level = 1;
    public bool m_tamed;
    public bool m_dead;
    public ZDOID m_zdoid = new(1L, ++s_lastId);

    public static List<Character> GetAllCharacters() => s_characters;

    public int GetLevel() => m_level;

    /// <summary>
    ///     Called by the game on a creature it has just spawned with stars.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void SetLevel(int level) => m_level = level;

    public bool IsTamed() => m_tamed;

    public bool IsDead() => m_dead;

    public virtual bool IsPlayer() => false;

    public ZDOID GetZDOID() => m_zdoid;

    private void Awake() => s_characters.Add(this);

    private void OnDestroy() => s_characters.Remove(this);
}

public class Player : Character
{
    public static Player m_localPlayer;

    public override bool IsPlayer() => true;
}

/// <summary>
///     The network id of an object, the same each time the object is loaded.
/// </summary>
public readonly struct ZDOID : IEquatable<ZDOID>
{
    public ZDOID(long userID, uint id)
    {
        UserID = userID;
        ID = id;
    }

    public long UserID { get; }

    public uint ID { get; }

    public bool Equals(ZDOID other) => UserID == other.UserID && ID == other.ID;

    public override bool Equals(object obj) => obj is ZDOID other && Equals(other);

    public override int GetHashCode() => HashCode.Combine(UserID, ID);

    public override string ToString() => $"{UserID}:{ID}";
}

public class Localization
{
    private readonly Dictionary<string, string> _words = new();

    public static Localization instance { get; } = new();

    public void AddWord(string key, string value) => _words[key] = value;

    /// <summary>
    ///     The word of a <c>$key</c> token, or the text unchanged.
    /// </summary>
    public string Localize(string text) =>
        text.StartsWith("$") && _words.TryGetValue(text.Substring(1), out var word) ? word : text;
}

public static class Utils
{
    public static string GetPrefabName(GameObject gameObject) => gameObject.name.Replace("(Clone)", "").Trim();
}
