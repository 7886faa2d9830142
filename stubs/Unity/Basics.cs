// Stand-in for Unity (the engine), written for this project from what the game's scripts call:
// math and colour types, time, logging, the device (screen, input, data path), assets and the
// inspector attributes. Not Unity's code.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace UnityEngine
{
    public struct Vector2
    {
        public float x, y;

        public Vector2(float x, float y)
        {
            this.x = x;
            this.y = y;
        }

        public override string ToString() => string.Format(CultureInfo.InvariantCulture, "({0:F2}, {1:F2})", x, y);
    }

    public struct Vector3
    {
        public float x, y, z;

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static Vector3 one => new Vector3(1, 1, 1);
        public static Vector3 forward => new Vector3(0, 0, 1);
        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
        public override string ToString() => string.Format(CultureInfo.InvariantCulture, "({0:F2}, {1:F2}, {2:F2})", x, y, z);
    }

    public struct Color
    {
        public float r, g, b, a;

        public Color(float r, float g, float b, float a)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }

        public Color(float r, float g, float b) : this(r, g, b, 1f) { }

        public static Color white => new Color(1, 1, 1);
        public static Color gray => new Color(0.5f, 0.5f, 0.5f);
        public static Color grey => gray;
        public static Color red => new Color(1, 0, 0);
        public override string ToString() => string.Format(CultureInfo.InvariantCulture, "RGBA({0:F3}, {1:F3}, {2:F3}, {3:F3})", r, g, b, a);
    }

    public struct Color32
    {
        public byte r, g, b, a;

        public Color32(byte r, byte g, byte b, byte a)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }

        public static implicit operator Color(Color32 c) => new Color(c.r / 255f, c.g / 255f, c.b / 255f, c.a / 255f);
    }

    public static class Mathf
    {
        public static float Pow(float f, float p) => (float)Math.Pow(f, p);
        public static int RoundToInt(float f) => (int)Math.Round(f);
    }

    /// <summary>Seeded, so that runs repeat; Engine.Reset seeds it again.</summary>
    public static class Random
    {
        static System.Random random = new System.Random(1);

        public static float Range(float minInclusive, float maxInclusive) => minInclusive + (float)random.NextDouble() * (maxInclusive - minInclusive);
        internal static void Reseed() => random = new System.Random(1);
    }

    public static class Time
    {
        /// <summary>Every frame is a fixed 0.02 s of game time.</summary>
        public static float deltaTime => Engine.FrameTime;
    }

    /// <summary>Prints through Engine.Output.</summary>
    public static class Debug
    {
        public static void Log(object message) => Engine.Output?.Invoke(message?.ToString() ?? "Null");
        public static void LogError(object message) => Engine.Output?.Invoke("Error: " + (message?.ToString() ?? "Null"));
    }

    /// <summary>The device's screen, set by the host.</summary>
    public static class Screen
    {
        public static float dpi { get; set; } = 160;
        public static int height { get; set; } = 1920;
        public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
        public const int SystemSetting = -2;
    }

    public static class Application
    {
        /// <summary>The host sets it; PlayerPrefs keeps its file there. Empty: PlayerPrefs stay in memory.</summary>
        public static string persistentDataPath { get; set; } = "";
    }

    public enum KeyCode { None = 0, K = 107, L = 108, M = 109, P = 112 }

    /// <summary>What the host presses is down for the next frame only.</summary>
    public static class Input
    {
        static readonly HashSet<KeyCode> keys = new HashSet<KeyCode>();
        static bool mouse;

        public static bool GetKeyDown(KeyCode key) => keys.Contains(key);
        public static bool GetMouseButtonDown(int button) => button == 0 && mouse;

        /// <summary>Host API: the key is down for the next frame.</summary>
        public static void PressKey(KeyCode key) => keys.Add(key);

        /// <summary>Host API: the left mouse button (a tap) is down for the next frame.</summary>
        public static void PressMouse() => mouse = true;

        internal static void Clear()
        {
            keys.Clear();
            mouse = false;
        }
    }

    public class Sprite : Object { }

    public class AudioClip : Object { }

    public class TextAsset : Object
    {
        public TextAsset(string text) { this.text = text; }
        public string text { get; }
    }

    /// <summary>Plays nothing: there is no sound here.</summary>
    public class AudioSource : Behaviour
    {
        public float volume { get; set; } = 1f;
        public void PlayOneShot(AudioClip clip) { }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HeaderAttribute : Attribute
    {
        public readonly string header;
        public HeaderAttribute(string header) { this.header = header; }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SpaceAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute { }

    /// <summary>AddComponent adds the required component first when the object lacks it.</summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        internal readonly Type type;
        public RequireComponent(Type requiredComponent) { type = requiredComponent; }
    }
}
