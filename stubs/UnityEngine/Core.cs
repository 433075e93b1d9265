// Stand-in for the Unity engine's services: time, input, maths, saved settings, logging, files
// and JSON, only the members the game calls.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using System.Text.Json.Nodes;
using Num = System.Numerics;

namespace UnityEngine
{
    public static class Time
    {
        public static float time { get; internal set; }
    }

    public enum KeyCode { Escape }

    public static class Input
    {
        internal static bool touched, backPressed;
        public static Gyroscope gyro { get; } = new Gyroscope();
        public static bool compensateSensors { get; set; }
        public static bool GetKeyDown(KeyCode key) => key == KeyCode.Escape && backPressed;
        /// <summary>
        /// Only button 0, set by a typed tap, ever reports a press here, unlike Unity, which
        /// reports every real mouse button.
        /// </summary>
        public static bool GetMouseButtonDown(int button) => button == 0 && touched;
    }

    public sealed class Gyroscope
    {
        public bool enabled;
        public float updateInterval;
        public Quaternion attitude = Quaternion.identity;
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
    }

    public static class Screen
    {
        public static int sleepTimeout { get; set; }
    }

    public static class Mathf
    {
        public static float Abs(float f) => Math.Abs(f);
        public static float Exp(float f) => MathF.Exp(f);
        /// <summary>
        /// Math.Clamp throws when min exceeds max, unlike Unity's Mathf.Clamp, which throws
        /// nothing.
        /// </summary>
        public static int Clamp(int value, int min, int max) => Math.Clamp(value, min, max);
    }

    public static class Random
    {
        private static readonly System.Random random = new System.Random();
        public static float Range(float min, float max) => min + (float)random.NextDouble() * (max - min);
        public static int Range(int min, int max) => random.Next(min, max);
    }

    public struct Vector3
    {
        public float x, y, z;
        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
        public static Vector3 down => new Vector3(0, -1, 0);
        public static Vector3 operator *(float f, Vector3 v) => new Vector3(f * v.x, f * v.y, f * v.z);
        internal Num.Vector3 V => new Num.Vector3(x, y, z);

        public static float Angle(Vector3 from, Vector3 to)
        {
            float cos = Num.Vector3.Dot(Num.Vector3.Normalize(from.V), Num.Vector3.Normalize(to.V));
            // A zero-length vector gives NaN here, unlike Unity, which returns 0.
            return MathF.Acos(Math.Clamp(cos, -1f, 1f)) * 180f / MathF.PI;
        }
    }

    public struct Quaternion
    {
        internal Num.Quaternion q;
        public static Quaternion identity => new Quaternion { q = Num.Quaternion.Identity };

        // Unity's order: about z, then x, then y, in degrees.
        public static Quaternion Euler(float x, float y, float z) =>
            new Quaternion { q = Num.Quaternion.CreateFromYawPitchRoll(y * MathF.PI / 180f, x * MathF.PI / 180f, z * MathF.PI / 180f) };

        public static Quaternion Euler(Vector3 v) => Euler(v.x, v.y, v.z);
        public static Quaternion Inverse(Quaternion r) => new Quaternion { q = Num.Quaternion.Inverse(r.q) };
        public static Quaternion operator *(Quaternion a, Quaternion b) => new Quaternion { q = a.q * b.q };

        public static Vector3 operator *(Quaternion r, Vector3 v)
        {
            var t = Num.Vector3.Transform(v.V, r.q);
            return new Vector3(t.X, t.Y, t.Z);
        }

        // The angle about z, in degrees from -180 to 180.
        internal float z => MathF.Atan2(2 * (q.W * q.Z + q.X * q.Y), 1 - 2 * (q.Y * q.Y + q.Z * q.Z)) * 180f / MathF.PI;
    }

    public struct Color
    {
        public float r, g, b, a;
        public Color(float r, float g, float b, float a = 1f) { this.r = r; this.g = g; this.b = b; this.a = a; }
        /// <summary>
        /// Gives a hex string without alpha here, unlike Unity, which gives RGBA with four numbers.
        /// </summary>
        public override string ToString() => $"#{(int)(r * 255):X2}{(int)(g * 255):X2}{(int)(b * 255):X2}";
    }

    // Saved settings, kept as JSON in prefs.json in the phone's folder.
    public static class PlayerPrefs
    {
        private static Dictionary<string, JsonNode> values = new Dictionary<string, JsonNode>();
        private static string path;

        internal static void Open(string folder)
        {
            Directory.CreateDirectory(folder);
            path = Path.Combine(folder, "prefs.json");
            values = File.Exists(path)
                ? JsonSerializer.Deserialize<Dictionary<string, JsonNode>>(File.ReadAllText(path))
                : new Dictionary<string, JsonNode>();
        }

        public static bool HasKey(string key) => values.ContainsKey(key);
        public static int GetInt(string key, int defaultValue = 0) => values.TryGetValue(key, out var v) ? v.GetValue<int>() : defaultValue;
        public static string GetString(string key, string defaultValue = "") => values.TryGetValue(key, out var v) ? v.GetValue<string>() : defaultValue;
        public static void SetInt(string key, int value) => values[key] = value;
        public static void SetString(string key, string value) => values[key] = value;
        /// <summary>
        /// Throws here if Open has not set the path, unlike Unity, whose Save needs no setup.
        /// </summary>
        public static void Save() => File.WriteAllText(path, JsonSerializer.Serialize(values));
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        public static void LogWarning(object message) => Console.WriteLine("Warning: " + message);
        public static void LogError(object message) => Console.WriteLine("Error: " + message);
        public static void LogException(Exception e) => Console.WriteLine("Exception: " + e);
    }

    public static class Application
    {
        public static string streamingAssetsPath => Path.Combine(AppContext.BaseDirectory, "StreamingAssets");
        /// <summary>
        /// Only prints the address, unlike Unity, which opens it.
        /// </summary>
        public static void OpenURL(string url) => Console.WriteLine("Open URL: " + url);
    }

    // Reads a local file at once.
    public sealed class WWW
    {
        public readonly string text;
        public bool isDone => true;
        public WWW(string url) { text = File.ReadAllText(url.Replace("file://", "")); }
    }

    // Public fields to and from JSON, through System.Text.Json.
    public static class JsonUtility
    {
        private static readonly JsonSerializerOptions options = new JsonSerializerOptions { IncludeFields = true };
        /// <summary>
        /// System.Text.Json also writes public properties, unlike Unity's JsonUtility, which writes
        /// only serializable fields.
        /// </summary>
        public static string ToJson(object obj) => JsonSerializer.Serialize(obj, obj.GetType(), options);
        public static T FromJson<T>(string json) => JsonSerializer.Deserialize<T>(json, options);
    }

    public static class AudioListener
    {
        public static float volume { get; set; } = 1f;
    }
}
