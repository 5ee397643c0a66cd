// Stand-in for Unity's Input, PlayerPrefs, Application, Debug, assets, Gizmos and inspector attributes.
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
namespace UnityEngine
{
    public static class Input
    {
        static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
        static HashSet<string> held = new HashSet<string>(), pressed = new HashSet<string>(), down = new HashSet<string>();
        /// <summary>
        /// A name never set reads 0 here and GetButton or GetButtonDown report false. Unity throws
        /// an ArgumentException for an axis or button that its input settings do not define.
        /// </summary>
        public static float GetAxis(string name) => axes.TryGetValue(name, out var v) ? v : 0;
        public static bool GetButton(string name) => held.Contains(name);
        public static bool GetButtonDown(string name) => down.Contains(name);
        // Stub extras: the host feeds the input.
        public static void SetAxis(string name, float value) => axes[name] = value;
        public static void SetButton(string name, bool isHeld)
        {
            if (!isHeld) held.Remove(name);
            else if (held.Add(name)) pressed.Add(name);
        }
        internal static void NextFrame() { down = pressed; pressed = new HashSet<string>(); }
        internal static void Clear() { axes.Clear(); held.Clear(); pressed.Clear(); down.Clear(); }
    }

    // Kept as key=value lines in the file named by PLAYERPREFS_PATH (default playerprefs.prefs), written on each change.
    public static class PlayerPrefs
    {
        static Dictionary<string, int> values;
        static string path;

        static Dictionary<string, int> Values
        {
            get
            {
                var p = Environment.GetEnvironmentVariable("PLAYERPREFS_PATH") is { Length: > 0 } e ? e : "playerprefs.prefs";
                if (values == null || p != path)
                {
                    path = p;
                    values = new Dictionary<string, int>();
                    if (File.Exists(p))
                        foreach (var line in File.ReadAllLines(p))
                            if (line.Split('=') is [var k, var v] && int.TryParse(v, out int i)) values[k] = i;
                }
                return values;
            }
        }

        public static int GetInt(string key, int defaultValue = 0) => Values.TryGetValue(key, out int v) ? v : defaultValue;
        public static void SetInt(string key, int value) { Values[key] = value; Save(); }
        public static void DeleteAll() { Values.Clear(); Save(); }
        public static void Save() => File.WriteAllLines(path ?? "playerprefs.prefs", Values.Select(p => p.Key + "=" + p.Value));
    }

    public static class Application
    {
        // Stub extra: set by Quit; the host ends its loop.
        public static bool QuitRequested;
        public static void Quit() => QuitRequested = true;
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine($"[log] {message}");
        public static void LogWarning(object message) => Console.WriteLine($"[warning] {message}");
        public static void LogError(object message) => Console.WriteLine($"[error] {message}");
        public static void LogException(Exception exception) => Console.WriteLine($"[exception] {exception}");
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject => (T)Activator.CreateInstance(typeof(T), true);
    }

    public class TextAsset : Object
    {
        public string text { get; }
        public TextAsset(string text) => this.text = text;
    }

    // Editor drawing only: does nothing.
    public static class Gizmos
    {
        public static void DrawLine(Vector3 from, Vector3 to) { }
    }

    public sealed class CreateAssetMenuAttribute : Attribute
    {
        public string fileName { get; set; }
        public string menuName { get; set; }
        public int order { get; set; }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute { }

    public sealed class RangeAttribute : Attribute
    {
        /// <summary>
        /// min and max are dropped here; Unity's RangeAttribute keeps them in public min and max
        /// fields.
        /// </summary>
        public RangeAttribute(float min, float max) { }
    }

    public sealed class TextAreaAttribute : Attribute { }

    public sealed class SpaceAttribute : Attribute
    {
        /// <summary>
        /// height is dropped here; Unity's SpaceAttribute keeps it in a public height field.
        /// </summary>
        public SpaceAttribute(float height = 8) { }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
    public sealed class RequireComponent : Attribute
    {
        internal Type[] types;
        public RequireComponent(params Type[] types) => this.types = types;
    }
}

namespace UnityEngine.Assertions
{
    /// <summary>
    /// This stub's Assert is empty, while Unity's Assert offers checks such as IsTrue and AreEqual.
    /// </summary>
    public static class Assert { }
}
