/*
 * Draws the banner with Unity's IMGUI calls, one alert at a time, taken best first from the
 * AlertQueue. A banner ends after DurationSeconds, or with 0 only when its creature is gone, and
 * fades in and out. BannerFormat's placeholders are replaced, each in its colour: {arrow} turned
 * towards the creature from where the camera looks, {name}, {stars} and {distance} read live.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using CreatureStarAlert.Config;
using CreatureStarAlert.Detection;
using UnityEngine;

namespace CreatureStarAlert.Banner;

/// <summary>
///     The on-screen banner of the alert being shown.
/// </summary>
public sealed class AlertBanner
{
    private const float FadeSeconds = 0.5f;
    private const char StarGlyph = '★';

    // Screen heights per font size pixel when FontSize is 0: 27 pixels on a 1080 pixel screen.
    private const int AutoFontDivisor = 40;

    private static readonly Regex Placeholder = new(@"\{(arrow|name|stars|distance)\}");

    private readonly IBannerConfig _config;
    private readonly AlertQueue _queue;
    private CreatureAlert _current;
    private float _shownAt;

    public AlertBanner(IBannerConfig config, AlertQueue queue)
    {
        _config = config;
        _queue = queue;
    }

    /// <summary>
    ///     Ends the banner when its time is up or its creature is gone, shows the next waiting alert,
    ///     and draws it. Called from the plug-in's OnGUI.
    /// </summary>
    public void Draw()
    {
        if (_current == null || HasEnded())
        {
            _current = _queue.TakeNext();
            _shownAt = Time.time;
        }

        if (_current == null)
        {
            return;
        }

        var shown = Time.time - _shownAt;
        var fade = Math.Min(1f, shown / FadeSeconds);
        if (_config.DurationSeconds > 0f)
        {
            fade = Math.Min(fade, (_config.DurationSeconds - shown) / FadeSeconds);
        }

        var style = new GUIStyle
        {
            fontSize = _config.FontSize > 0 ? _config.FontSize : Math.Max(1, Screen.height / AutoFontDivisor),
        };
        var segments = Segments();
        var sizes = segments.Select(segment => style.CalcSize(new GUIContent(segment.Text))).ToArray();
        var padding = style.fontSize / 2f;
        var width = sizes.Sum(size => size.x) + 2f * padding;
        var height = sizes.Select(size => size.y).DefaultIfEmpty(0f).Max() + padding;

        // Anchors run row by row: the column and the row say which share of the banner lies left
        // of and above the position.
        var column = (int)_config.Anchor % 3;
        var row = (int)_config.Anchor / 3;
        var inPercent = _config.PositionUnit == PositionUnit.Percent;
        var x = inPercent ? Screen.width * _config.PositionX / 100f : _config.PositionX;
        var y = inPercent ? Screen.height * _config.PositionY / 100f : _config.PositionY;
        var banner = new Rect(x - width * column / 2f, y - height * row / 2f, width, height);

        var previousColor = GUI.color;
        if (_config.ShowRectangle)
        {
            GUI.color = new Color(0f, 0f, 0f, _config.RectangleOpacity / 100f * fade);
            GUI.DrawTexture(banner, Texture2D.whiteTexture);
        }

        var left = banner.x + padding;
        for (var i = 0; i < segments.Count; i++)
        {
            var (text, color, rotation) = segments[i];
            var area = new Rect(left, banner.y + (height - sizes[i].y) / 2f, sizes[i].x, sizes[i].y);
            color.a *= fade;
            GUI.color = color;
            GUIUtility.RotateAroundPivot(rotation, area.center);
            GUI.Label(area, text, style);
            GUIUtility.RotateAroundPivot(-rotation, area.center);
            left += sizes[i].x;
        }

        GUI.color = previousColor;
    }

    private bool HasEnded() =>
        !_current.IsAvailable
        || (_config.DurationSeconds > 0f && Time.time - _shownAt >= _config.DurationSeconds);

    /// <summary>
    ///     The banner text in pieces of one colour, left to right; only the arrow is rotated, by
    ///     RotateAroundPivot's clockwise degrees.
    /// </summary>
    private List<(string Text, Color Color, float Rotation)> Segments()
    {
        var segments = new List<(string Text, Color Color, float Rotation)>();
        var format = _config.BannerFormat ?? "";
        var last = 0;
        foreach (Match match in Placeholder.Matches(format))
        {
            segments.Add((format.Substring(last, match.Index - last), Color.white, 0f));
            switch (match.Groups[1].Value)
            {
                case "arrow" when _config.ShowArrow:
                    segments.Add((_config.ArrowGlyph, _config.ArrowColor, ArrowRotation()));
                    break;
                case "name":
                    segments.Add((_current.DisplayName, _config.NameColor, 0f));
                    break;
                case "stars":
                    segments.Add((new string(StarGlyph, _current.Stars), _config.StarColor, 0f));
                    break;
                case "distance" when _config.ShowDistance:
                    segments.Add(($"({_current.Distance:0} m)", _config.DistanceColor, 0f));
                    break;
            }

            last = match.Index + match.Length;
        }

        segments.Add((format.Substring(last), Color.white, 0f));
        segments.RemoveAll(segment => string.IsNullOrEmpty(segment.Text));
        return segments;
    }

    /// <summary>
    ///     The creature's yaw from the camera's view, clockwise, less the counter-clockwise
    ///     ArrowRotationOffset: with the defaults, a creature straight ahead turns the right-pointing
    ///     glyph up.
    /// </summary>
    private float ArrowRotation()
    {
        var eye = Camera.main.transform;
        var target = _current.Character.transform.position;
        var yaw = Math.Atan2(target.x - eye.position.x, target.z - eye.position.z)
                  - Math.Atan2(eye.forward.x, eye.forward.z);
        return (float)(yaw * 180.0 / Math.PI) - _config.ArrowRotationOffset;
    }
}
