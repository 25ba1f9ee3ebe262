/*
 * The plug-in's start, run by the loader: binds the settings and creates the filter, the alert
 * manager, the queue and the banner, then patches Character.SetLevel so that fresh spawns are
 * reported. Every ScanIntervalSeconds it reports each loaded creature, and with ReAlertOnZoneLoad
 * forgets the ones no longer loaded or in range. A new world session or a changed detection setting
 * resets what was alerted.
 */
using System.Collections.Generic;
using BepInEx;
using CreatureStarAlert.Banner;
using CreatureStarAlert.Config;
using CreatureStarAlert.Detection;
using HarmonyLib;
using UnityEngine;

namespace CreatureStarAlert;

/// <summary>
///     Shows a banner when a creature with enough stars spawns or is loaded near the player.
/// </summary>
[BepInPlugin(PluginGuid, PluginName, PluginVersion)]
public sealed class CreatureStarAlertPlugin : BaseUnityPlugin
{
    public const string PluginGuid = "CreatureStarAlert";
    public const string PluginName = "Creature Star Alert";
    public const string PluginVersion = "1.0.0";

    // The Harmony postfix is static: it reports through the running plug-in.
    private static CreatureStarAlertPlugin _instance;

    private PluginConfig _config;
    private IAlertManager _manager;
    private AlertQueue _queue;
    private AlertBanner _banner;
    private Harmony _harmony;
    private Player _sessionPlayer;
    private float _nextScan;

    private void Awake()
    {
        _config = new PluginConfig(Config);
        _manager = new AlertManager(_config, new CreatureFilter(_config), Logger);
        _queue = new AlertQueue(_config);
        _banner = new AlertBanner(_config, _queue);
        _config.DetectionChanged += (_, _) => _manager.Reset();
        _instance = this;
        _harmony = new Harmony(PluginGuid);
        _harmony.CreateClassProcessor(typeof(SetLevelPatch)).Patch();
    }

    private void OnDestroy() => _harmony.UnpatchAll(PluginGuid);

    private void Update()
    {
        var player = Player.m_localPlayer;
        if (player != _sessionPlayer)
        {
            _sessionPlayer = player;
            _manager.Reset();
        }

        if (player == null || Time.time < _nextScan)
        {
            return;
        }

        _nextScan = Time.time + _config.ScanIntervalSeconds;
        var relevant = new List<ZDOID>();
        foreach (var character in Character.GetAllCharacters())
        {
            if (character.IsPlayer())
            {
                continue;
            }

            Report(character, AlertReason.Loaded);
            if (CreatureAlert.IsInRange(character, _config.MaxDistance))
            {
                relevant.Add(character.GetZDOID());
            }
        }

        if (_config.ReAlertOnZoneLoad)
        {
            _manager.ForgetUnavailable(relevant);
        }
    }

    private void OnGUI() => _banner.Draw();

    /// <summary>
    ///     Reports a creature and queues its alert when the manager accepts it.
    /// </summary>
    private void Report(Character character, AlertReason reason)
    {
        if (_manager.Report(character, reason) == AlertOutcome.Alerted)
        {
            _queue.Enqueue(new CreatureAlert(character, Localization.instance.Localize(character.m_name),
                character.GetLevel() - 1, reason));
        }
    }

    [HarmonyPatch(typeof(Character), nameof(Character.SetLevel))]
    private static class SetLevelPatch
    {
        private static void Postfix(Character __instance)
        {
            if (Player.m_localPlayer != null)
            {
                _instance.Report(__instance, AlertReason.Spawn);
            }
        }
    }
}
