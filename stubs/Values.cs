// Stand-in for the engine's value types and small static helpers (Vector2, Vector3, Color, Mathf,
// Random, Time, Debug, Input, inspector attributes): not the engine; just what the scripts call.
using System;

namespace UnityEngine;

public struct Vector2
{
    public float x, y;
    public Vector2(float x, float y) { this.x = x; this.y = y; }
    public float magnitude { get { return (float)Math.Sqrt(x * x + y * y); } }
    public static implicit operator Vector3(Vector2 v) { return new Vector3(v.x, v.y, 0); }
    public static implicit operator Vector2(Vector3 v) { return new Vector2(v.x, v.y); }
}

public struct Vector3
{
    public float x, y, z;
    public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
    public Vector3(float x, float y) { this.x = x; this.y = y; z = 0; }
    public static Vector3 zero { get { return new Vector3(0, 0, 0); } }
    public static Vector3 one { get { return new Vector3(1, 1, 1); } }
    public static Vector3 down { get { return new Vector3(0, -1, 0); } }
    public static Vector3 right { get { return new Vector3(1, 0, 0); } }
    public float magnitude { get { return (float)Math.Sqrt(x * x + y * y + z * z); } }
    public static float Dot(Vector3 a, Vector3 b) { return a.x * b.x + a.y * b.y + a.z * b.z; }
    public static Vector3 Scale(Vector3 a, Vector3 b) { return new Vector3(a.x * b.x, a.y * b.y, a.z * b.z); }
    public static Vector3 SmoothDamp(Vector3 current, Vector3 target, ref Vector3 velocity, float smoothTime)
    {
        return new Vector3(Mathf.SmoothDamp(current.x, target.x, ref velocity.x, smoothTime),
            Mathf.SmoothDamp(current.y, target.y, ref velocity.y, smoothTime),
            Mathf.SmoothDamp(current.z, target.z, ref velocity.z, smoothTime));
    }
    public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
    public static Vector3 operator -(Vector3 a, Vector3 b) { return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z); }
    public static Vector3 operator -(Vector3 a) { return new Vector3(-a.x, -a.y, -a.z); }
    public static Vector3 operator *(Vector3 a, float d) { return new Vector3(a.x * d, a.y * d, a.z * d); }
    public override string ToString() { return string.Format("({0:F1}, {1:F1}, {2:F1})", x, y, z); }
}

public struct Color
{
    public float r, g, b, a;
    public Color(float r, float g, float b, float a) { this.r = r; this.g = g; this.b = b; this.a = a; }
    public Color(float r, float g, float b) : this(r, g, b, 1) { }
    public static Color white { get { return new Color(1, 1, 1); } }
    public static Color black { get { return new Color(0, 0, 0); } }
    public static Color red { get { return new Color(1, 0, 0); } }
    public static Color green { get { return new Color(0, 1, 0); } }
    public static Color blue { get { return new Color(0, 0, 1); } }
    public static Color yellow { get { return new Color(1, 0.92f, 0.016f); } }
    public static Color magenta { get { return new Color(1, 0, 1); } }
}

public static class Mathf
{
    public const float Deg2Rad = (float)Math.PI / 180f;
    public const float Rad2Deg = 180f / (float)Math.PI;
    public static float Abs(float f) { return Math.Abs(f); }
    public static int Min(int a, int b) { return a < b ? a : b; }
    public static int Max(int a, int b) { return a > b ? a : b; }
    public static float Sin(float f) { return (float)Math.Sin(f); }
    public static float Cos(float f) { return (float)Math.Cos(f); }
    public static float Sign(float f) { return f >= 0 ? 1f : -1f; }
    public static float Clamp(float v, float min, float max) { return v < min ? min : v > max ? max : v; }
    public static float Clamp01(float v) { return Clamp(v, 0, 1); }
    public static float Lerp(float a, float b, float t) { return a + (b - a) * Clamp01(t); }
    // Rounds halves to even, as the engine does.
    public static int RoundToInt(float f) { return (int)Math.Round(f); }
    public static int FloorToInt(float f) { return (int)Math.Floor(f); }

    // Critically damped spring towards target; same curve the engine documents.
    public static float SmoothDamp(float current, float target, ref float velocity, float smoothTime)
    {
        smoothTime = Math.Max(0.0001f, smoothTime);
        float dt = Time.deltaTime;
        float omega = 2f / smoothTime;
        float x = omega * dt;
        float exp = 1f / (1f + x + 0.48f * x * x + 0.235f * x * x * x);
        float change = current - target;
        float temp = (velocity + omega * change) * dt;
        velocity = (velocity - omega * temp) * exp;
        float result = target + (change + temp) * exp;
        if (target - current > 0f == result > target)
        {
            result = target;
            velocity = dt > 0 ? (result - target) / dt : 0;
        }
        return result;
    }
}

public static class Random
{
    static System.Random _rng = new System.Random();

    public static int seed { set { _rng = new System.Random(value); } }

    // Max excluded.
    public static int Range(int min, int max) { return max <= min ? min : _rng.Next(min, max); }

    // Max included.
    public static float Range(float min, float max) { return min + (max - min) * _rng.Next(0, 1000001) / 1000000f; }
}

public static class Time
{
    public static float time { get; internal set; }
    public static float deltaTime { get; internal set; }
    public static float unscaledDeltaTime { get; internal set; }
    /// <summary>
    /// Always 0.02 and read-only in this stub, unlike Unity, where the fixed step defaults to 0.02
    /// but can be set.
    /// </summary>
    public static float fixedDeltaTime { get { return 0.02f; } }
    public static float timeScale { get; set; } = 1f;
    public static float realtimeSinceStartup { get; internal set; }
    public static int frameCount { get; internal set; }
}

public static class Debug
{
    /// <summary>
    /// These print to standard output, with a text prefix for warnings, errors and exceptions, in
    /// place of Unity's console log.
    /// </summary>
    public static void Log(object message) { Console.WriteLine(message); }
    public static void LogWarning(object message) { Console.WriteLine("Warning: " + message); }
    public static void LogError(object message) { Console.WriteLine("Error: " + message); }
    public static void LogException(Exception exception) { Console.WriteLine("Exception: " + exception); }
}

public static class Input
{
    /// <summary>
    /// Only button 0 can read as held here, taken from Host.MouseButton; any other button always
    /// gives false, unlike Unity, which reports each mouse button.
    /// </summary>
    public static bool GetMouseButton(int button) { return button == 0 && Host.MouseButton; }
}

public class SerializeField : Attribute { }
public class HideInInspector : Attribute { }
/// <summary>
/// The height and the limits are dropped here, unlike Unity, whose Space and Range attributes keep
/// them for the inspector.
/// </summary>
public class SpaceAttribute : Attribute { public SpaceAttribute(float height) { } }
public class RangeAttribute : Attribute { public RangeAttribute(float min, float max) { } }

// Inherited and repeatable, so a script also gets what its base class requires.
[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
public class RequireComponent : Attribute
{
    public Type[] Types;
    public RequireComponent(params Type[] types) { Types = types; }
}
