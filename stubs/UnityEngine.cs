/*
 * Stand-in for the Unity engine, which no registry serves: no engine runs. It holds the value types,
 * the objects and components that the plug-in uses (a destroyed object compares equal to null, as in
 * Unity), Time, Screen, Camera.main, and StandInHost, the stand-in-only entry that lets a host
 * run a frame: advance Time, then call Update and OnGUI on the live behaviours.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace UnityEngine;

public struct Color
{
    public float r;
    public float g;
    public float b;
    public float a;

    public Color(float r, float g, float b, float a)
    {
        this.r = r;
        this.g = g;
        this.b = b;
        this.a = a;
    }

    public static Color white => new(1f, 1f, 1f, 1f);

    public override string ToString() => $"RGBA({r:F3}, {g:F3}, {b:F3}, {a:F3})";
}

public struct Color32
{
    public byte r;
    public byte g;
    public byte b;
    public byte a;

    public Color32(byte r, byte g, byte b, byte a)
    {
        this.r = r;
        this.g = g;
        this.b = b;
        this.a = a;
    }

    public static implicit operator Color(Color32 c) => new(c.r / 255f, c.g / 255f, c.b / 255f, c.a / 255f);
}

public struct Vector2
{
    public float x;
    public float y;

    public Vector2(float x, float y)
    {
        this.x = x;
        this.y = y;
    }
}

public struct Vector3
{
    public float x;
    public float y;
    public float z;

    public Vector3(float x, float y, float z)
    {
        this.x = x;
        this.y = y;
        this.z = z;
    }

    public static float Distance(Vector3 a, Vector3 b) =>
        (float)Math.Sqrt((a.x - b.x) * (a.x - b.x) + (a.y - b.y) * (a.y - b.y) + (a.z - b.z) * (a.z - b.z));
}

public struct Rect
{
    public float x;
    public float y;
    public float width;
    public float height;

    public Rect(float x, float y, float width, float height)
    {
        this.x = x;
        this.y = y;
        this.width = width;
        this.height = height;
    }

    public Vector2 center => new(x + width / 2f, y + height / 2f);

    public override string ToString() => $"(x:{x:F2}, y:{y:F2}, width:{width:F2}, height:{height:F2})";
}

/// <summary>
///     Base of every engine object: once destroyed, it compares equal to null.
/// </summary>
public class Object
{
    internal bool _destroyed;

    public string name { get; set; }

    public static void Destroy(Object obj)
    {
        if (obj is GameObject gameObject)
        {
            gameObject._destroyed = true;
            gameObject._components.ForEach(StandInHost.Destroy);
        }
        else if (obj is Component component)
        {
            StandInHost.Destroy(component);
        }
    }

    public static implicit operator bool(Object obj) => obj is { _destroyed: false };

    public static bool operator ==(Object x, Object y) => ReferenceEquals(x, y) || (!x && !y);

    public static bool operator !=(Object x, Object y) => !(x == y);
}

public class GameObject : Object
{
    internal readonly List<Component> _components = new();

    public GameObject(string name)
    {
        this.name = name;
        transform = AddComponent<Transform>();
    }

    public Transform transform { get; }

    /// <summary>
    ///     Creates the component; a behaviour is started at once, its Awake called.
    /// </summary>
    public T AddComponent<T>() where T : Component
    {
        var component = (T)Activator.CreateInstance(typeof(T));
        component.gameObject = this;
        component.name = name;
        _components.Add(component);
        StandInHost.Start(component);
        return component;
    }
}

public class Component : Object
{
    public GameObject gameObject { get; internal set; }

    public Transform transform => gameObject.transform;
}

public class Transform : Component
{
    public Vector3 position { get; set; }

    public Vector3 forward { get; set; } = new(0f, 0f, 1f);
}

public class MonoBehaviour : Component
{
}

public class Camera : Component
{
    public static Camera main => StandInHost.Live.OfType<Camera>().FirstOrDefault();
}

public static class Time
{
    public static float time { get; internal set; }
}

public static class Screen
{
    /// <summary>Set by the host (stand-in only).</summary>
    public static int width { get; set; } = 1920;

    public static int height { get; set; } = 1080;
}

/// <summary>
///     Stand-in only: the engine's loop, run by the host one frame at a time.
/// </summary>
public static class StandInHost
{
    private static readonly List<Component> s_live = new();

    internal static IEnumerable<Component> Live => s_live;

    /// <summary>
    ///     Advances Time, then calls Update and then OnGUI on every live behaviour.
    /// </summary>
    public static void RunFrame(float deltaTime)
    {
        Time.time += deltaTime;
        foreach (var behaviour in s_live.OfType<MonoBehaviour>().ToArray())
        {
            Send(behaviour, "Update");
        }

        GUI.BeginFrame();
        foreach (var behaviour in s_live.OfType<MonoBehaviour>().ToArray())
        {
            Send(behaviour, "OnGUI");
        }
    }

    /// <summary>
    ///     Destroys every live object and sets Time back to 0.
    /// </summary>
    public static void Reset()
    {
        foreach (var component in s_live.ToArray())
        {
            Object.Destroy(component.gameObject);
        }

        Time.time = 0f;
        GUI.BeginFrame();
    }

    internal static void Start(Component component)
    {
        s_live.Add(component);
        Send(component, "Awake");
    }

    internal static void Destroy(Component component)
    {
        if (component._destroyed)
        {
            return;
        }

        Send(component, "OnDestroy");
        component._destroyed = true;
        s_live.Remove(component);
    }

    private static void Send(Component component, string message)
    {
        if (component._destroyed)
        {
            return;
        }

        for (var type = component.GetType(); type != null; type = type.BaseType)
        {
            var method = type.GetMethod(message,
                BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly,
                null, Type.EmptyTypes, null);
            if (method == null)
            {
                continue;
            }

            try
            {
                method.Invoke(component, null);
            }
            catch (TargetInvocationException exception)
            {
                ExceptionDispatchInfo.Capture(exception.InnerException).Throw();
            }

            return;
        }
    }
}
