/*
 * Stand-in for Unity's immediate mode GUI (IMGUI): nothing is drawn. GUI records each call of the
 * frame (rectangle, text, colour, rotation) so that a host or a test can read what was drawn.
 */
using System.Collections.Generic;

namespace UnityEngine;

public static class GUI
{
    private static readonly List<GUIDrawing> s_drawn = new();
    internal static float s_rotation;

    public static Color color { get; set; } = Color.white;

    /// <summary>
    ///     Stand-in only: what the OnGUI calls of the last frame drew, in order.
    /// </summary>
    public static IReadOnlyList<GUIDrawing> Drawn => s_drawn;

    public static void Label(Rect position, string text, GUIStyle style) =>
        s_drawn.Add(new GUIDrawing(position, text, color, s_rotation));

    public static void DrawTexture(Rect position, Texture image) =>
        s_drawn.Add(new GUIDrawing(position, null, color, s_rotation));

    internal static void BeginFrame()
    {
        s_drawn.Clear();
        s_rotation = 0f;
        color = Color.white;
    }
}

/// <summary>
///     Stand-in only: one recorded draw. Text is null for a texture; Rotation is the sum of the
///     RotateAroundPivot angles in force, in degrees, clockwise on screen as in Unity.
/// </summary>
public sealed class GUIDrawing
{
    public GUIDrawing(Rect rect, string text, Color color, float rotation)
    {
        Rect = rect;
        Text = text;
        Color = color;
        Rotation = rotation;
    }

    public Rect Rect { get; }

    public string Text { get; }

    public Color Color { get; }

    public float Rotation { get; }

    public override string ToString() => $"{Rect} {Color} rotation {Rotation:F1} \"{Text}\"";
}

public static class GUIUtility
{
    public static void RotateAroundPivot(float angle, Vector2 pivotPoint) => GUI.s_rotation += angle;
}

public class GUIStyle
{
    public int fontSize { get; set; }

    /// <summary>
    ///     A plain measure: each character half the font size wide, one font size high.
    /// </summary>
    public Vector2 CalcSize(GUIContent content) => new(content.text.Length * fontSize * 0.5f, fontSize);
}

public class GUIContent
{
    public GUIContent(string text) => this.text = text;

    public string text { get; set; }
}

public class Texture : Object
{
}

public class Texture2D : Texture
{
    public static Texture2D whiteTexture { get; } = new();
}
