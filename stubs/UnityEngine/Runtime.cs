// Stand-in for the Unity engine: time, randomness, screen, application, logging, preferences,
// input, audio, particles, textures, resources and the Android bridge.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine
{
    public static class Time
    {
        internal static double timeExact;
        static float scale = 1f;

        public static float time { get { return (float)timeExact; } }

        public static float deltaTime { get; private set; }

        public static int frameCount { get; private set; }

        public static float timeScale { get { return scale; } set { scale = value < 0 ? 0 : value; } }

        internal static void Advance(float dt)
        {
            frameCount++;
            deltaTime = dt * scale;
            timeExact += deltaTime;
        }

        internal static void Reset()
        {
            timeExact = 0;
            scale = 1f;
            deltaTime = 0;
            frameCount = 0;
        }
    }

    public static class Random
    {
        static System.Random rng = new System.Random();

        public static void InitState(int seed) { rng = new System.Random(seed); }

        /// <summary>An int from min up to but not including max.</summary>
        public static int Range(int min, int max) { return max <= min ? min : rng.Next(min, max); }

        /// <summary>A float from min to max, both included.</summary>
        public static float Range(float min, float max) { return min + (float)rng.NextDouble() * (max - min); }
    }

    public static class Screen
    {
        /// <summary>
        /// These sizes are fixed in this stub, unlike Unity, where width, height and dpi report the
        /// screen of the device or window the game runs in.
        /// </summary>
        public static int width { get { return 1080; } }

        public static int height { get { return 1920; } }

        public static float dpi { get { return 480f; } }
    }

    public static class Application
    {
        /// <summary>The folder of files shipped with the game; the start sets it.</summary>
        public static string streamingAssetsPath { get; set; } = Path.Combine(AppContext.BaseDirectory, "StreamingAssets");

        public static void Quit()
        {
            // Unity's Quit ends the player, but this stub only logs the call and sets a flag, so
            // the process does not stop here.
            Debug.Log("Application.Quit");
            Engine.QuitRequested = true;
        }
    }

    public static class Debug
    {
        /// <summary>Where log lines go; standard output unless the start changes it.</summary>
        public static TextWriter Out { get; set; } = Console.Out;

        static void Write(string kind, object message)
        {
            Out.WriteLine("[" + Time.time.ToString("F2") + "] " + kind + message);
            Out.Flush();
        }

        public static void Log(object message) { Write("", message); }

        public static void LogError(object message) { Write("Error: ", message); }

        public static void LogException(Exception e) { Write("Exception: ", e); }
    }

    public static class PlayerPrefs
    {
        static Dictionary<string, JsonElement> values = new Dictionary<string, JsonElement>();

        /// <summary>The file the preferences are read from and written through to; the start names it.</summary>
        public static string FilePath { get; private set; }

        public static void Load(string path)
        {
            FilePath = path;
            values = File.Exists(path)
                ? JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(path))
                : new Dictionary<string, JsonElement>();
        }

        internal static void Reset()
        {
            FilePath = null;
            values = new Dictionary<string, JsonElement>();
        }

        static void Set(string key, object value)
        {
            // Every SetInt or SetString rewrites the whole file at once in this stub, whereas
            // Unity keeps changes in memory until Save or an orderly quit.
            values[key] = JsonSerializer.SerializeToElement(value);
            Save();
        }

        public static void Save()
        {
            if (FilePath != null) File.WriteAllText(FilePath, JsonSerializer.Serialize(values));
        }

        public static void SetInt(string key, int value) { Set(key, value); }

        public static void SetString(string key, string value) { Set(key, value); }

        public static int GetInt(string key, int defaultValue = 0)
        {
            return values.TryGetValue(key, out JsonElement e) && e.ValueKind == JsonValueKind.Number && e.TryGetInt32(out int v) ? v : defaultValue;
        }

        public static string GetString(string key, string defaultValue = "")
        {
            return values.TryGetValue(key, out JsonElement e) && e.ValueKind == JsonValueKind.String ? e.GetString() : defaultValue;
        }

        public static void DeleteAll()
        {
            values.Clear();
            Save();
        }
    }

    public static class Handheld
    {
        /// <summary>
        /// In this stub the call only writes a log line, whereas Unity makes the device vibrate.
        /// </summary>
        public static void Vibrate() { Debug.Log("Handheld.Vibrate"); }
    }

    /// <summary>
    /// Unity's Input.mousePosition is read-only and follows the real pointer, but here it is
    /// settable and holds only what was last assigned.
    /// </summary>
    public static class Input
    {
        /// <summary>The pointer in screen pixels, y up; the start sets it.</summary>
        public static Vector3 mousePosition { get; set; }
    }

    public enum EventType { MouseDown = 0, MouseUp = 1, MouseMove = 2, MouseDrag = 3, Repaint = 7, Layout = 8, Ignore = 11 }

    public class Event
    {
        /// <summary>The event being handled by OnGUI; the start sets it.</summary>
        public static Event current { get; set; } = new Event();

        public EventType type { get; set; } = EventType.Layout;

        /// <summary>GUI coordinates: y down from the top of the screen.</summary>
        public Vector2 mousePosition { get; set; }
    }

    public class AudioSource : Behaviour
    {
        bool playing;

        public bool isPlaying { get { return playing; } }

        string Label()
        {
            int index = Array.IndexOf(gameObject.GetComponents(typeof(AudioSource)), this);
            return "AudioSource " + gameObject.name + "[" + index + "]";
        }

        public void Play()
        {
            // No sound plays in this stub: Play and Pause only set the flag that isPlaying returns
            // and log which source was called.
            playing = true;
            Debug.Log(Label() + " Play");
        }

        public void Pause()
        {
            playing = false;
            Debug.Log(Label() + " Pause");
        }
    }

    public class ParticleSystem : Component
    {
        public void Play() { Debug.Log("ParticleSystem " + gameObject.name + " Play at " + transform.position); }
    }

    public class Texture : Object
    {
        public virtual int width { get; set; }

        public virtual int height { get; set; }
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
        }

        /// <summary>Takes the size from a PNG header; no pixels are kept.</summary>
        public bool LoadImage(byte[] data)
        {
            // Only data with a PNG signature is accepted here, while Unity's LoadImage also
            // decodes JPG and fills the pixels; width and height are read from the header as
            // big-endian 32-bit integers.
            if (data == null || data.Length < 24 || data[1] != 'P' || data[2] != 'N' || data[3] != 'G') return false;
            width = data[16] << 24 | data[17] << 16 | data[18] << 8 | data[19];
            height = data[20] << 24 | data[21] << 16 | data[22] << 8 | data[23];
            return true;
        }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }

        public Rect rect { get; private set; }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            // The pivot argument is ignored here, unlike Unity, which keeps it on the sprite.
            return new Sprite { texture = texture, rect = rect, name = texture != null ? texture.name : "" };
        }
    }

    public static class Resources
    {
        static readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();

        /// <summary>Registers an object under a path as a prefab: it leaves the scene and is never woken.</summary>
        public static void Register(string path, Object asset)
        {
            if (asset is GameObject go) Engine.MakePrefab(go);
            assets[path] = asset;
        }

        internal static void Clear() { assets.Clear(); }

        public static Object Load(string path) { return assets.TryGetValue(path, out Object o) ? o : null; }

        /// <summary>
        /// This returns an operation that is already done and frees nothing, whereas in Unity the
        /// unloading runs over later frames.
        /// </summary>
        public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation { isDone = true }; }
    }

    public delegate void AndroidJavaRunnable();

    public sealed class AndroidJavaException : Exception
    {
        public AndroidJavaException(string message) : base(message) { }
    }

    /// <summary>
    /// A Java object: here a C# object of the host stand-in whose class has the Java class's full name.
    /// </summary>
    public class AndroidJavaObject : IDisposable
    {
        internal readonly object target;
        internal readonly Type type;

        internal AndroidJavaObject(Type type, object target)
        {
            this.type = type;
            this.target = target;
        }

        public AndroidJavaObject(string className, params object[] args)
        {
            type = FindClass(className);
            target = Activator.CreateInstance(type, Unwrap(args));
        }

        internal static Type FindClass(string className)
        {
            foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
            {
                Type t = a.GetType(className);
                if (t != null) return t;
            }
            throw new AndroidJavaException("java.lang.ClassNotFoundException: " + className);
        }

        static object[] Unwrap(object[] args)
        {
            object[] result = new object[args == null ? 0 : args.Length];
            for (int i = 0; i < result.Length; i++) result[i] = args[i] is AndroidJavaObject j ? j.target : args[i];
            return result;
        }

        static object Wrap(object value, Type wanted)
        {
            if (wanted == typeof(AndroidJavaObject) || wanted == typeof(AndroidJavaClass))
            {
                return value == null ? null : new AndroidJavaObject(value.GetType(), value);
            }
            if (value == null || wanted == typeof(void)) return null;
            return wanted.IsInstanceOfType(value) ? value : Convert.ChangeType(value, wanted);
        }

        object Invoke(string methodName, object[] args, bool isStatic)
        {
            object[] plain = Unwrap(args);
            BindingFlags flags = BindingFlags.Public | (isStatic ? BindingFlags.Static : BindingFlags.Instance);
            foreach (MethodInfo m in type.GetMethods(flags))
            {
                if (m.Name == methodName && m.GetParameters().Length == plain.Length)
                {
                    try
                    {
                        return m.Invoke(isStatic ? null : target, plain);
                    }
                    catch (TargetInvocationException e)
                    {
                        throw new AndroidJavaException(e.InnerException.GetType().Name + ": " + e.InnerException.Message);
                    }
                }
            }
            throw new AndroidJavaException("java.lang.NoSuchMethodError: " + type.FullName + "." + methodName);
        }

        public void Call(string methodName, params object[] args) { Invoke(methodName, args, false); }

        public T Call<T>(string methodName, params object[] args) { return (T)Wrap(Invoke(methodName, args, false), typeof(T)); }

        public void CallStatic(string methodName, params object[] args) { Invoke(methodName, args, true); }

        public T CallStatic<T>(string methodName, params object[] args) { return (T)Wrap(Invoke(methodName, args, true), typeof(T)); }

        public T GetStatic<T>(string fieldName)
        {
            FieldInfo f = type.GetField(fieldName, BindingFlags.Public | BindingFlags.Static);
            if (f != null) return (T)Wrap(f.GetValue(null), typeof(T));
            PropertyInfo p = type.GetProperty(fieldName, BindingFlags.Public | BindingFlags.Static);
            if (p != null) return (T)Wrap(p.GetValue(null), typeof(T));
            throw new AndroidJavaException("java.lang.NoSuchFieldError: " + type.FullName + "." + fieldName);
        }

        /// <summary>
        /// Empty in this stub, whereas Unity's Dispose releases the Java-side reference the object
        /// holds.
        /// </summary>
        public void Dispose() { }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(FindClass(className), null) { }
    }
}

namespace AOT
{
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class MonoPInvokeCallbackAttribute : Attribute
    {
        public MonoPInvokeCallbackAttribute(Type type) { }
    }
}
