// Stand-in for Unity's smaller services: time, input (fed by the host as the device), prefs saved to a file,
// logging, resources, language, text and web downloads, audio, animator, scenes and the script attributes.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public static class Time
    {
        internal static double timeExact;
        public static float time { get { return (float)timeExact; } }
        public static float deltaTime { get; private set; }
        public static float smoothDeltaTime { get; private set; }
        public static int frameCount { get; private set; }

        internal static void Advance(float dt)
        {
            timeExact += dt;
            smoothDeltaTime = frameCount == 0 ? dt : smoothDeltaTime + (dt - smoothDeltaTime) * 0.2f;
            deltaTime = dt;
            frameCount++;
        }
        internal static void Clear() { timeExact = 0; deltaTime = smoothDeltaTime = 0; frameCount = 0; }
    }

    /// <summary>
    /// These members are numbered 0 to 4, unlike Unity's KeyCode, where Space is 32 and Alpha1 is
    /// 49, so any int cast to or from a KeyCode means something else here.
    /// </summary>
    public enum KeyCode { None, Space, Alpha1, UpArrow, DownArrow }

    public static class Input
    {
        static readonly HashSet<KeyCode> down = new HashSet<KeyCode>(), held = new HashSet<KeyCode>();
        static bool mouseDown;

        public static bool GetKeyDown(KeyCode key) { return down.Contains(key); }
        public static bool GetKey(KeyCode key) { return held.Contains(key) || down.Contains(key); }
        /// <summary>
        /// Only the left button (0) can report a press here; buttons 1 and 2 always give false,
        /// unlike Unity, which reports each button.
        /// </summary>
        public static bool GetMouseButtonDown(int button) { return button == 0 && mouseDown; }

        // The device: what is fed here is seen during the next frame.
        public static void Tap() { mouseDown = true; }
        public static void Press(KeyCode key) { down.Add(key); }
        public static void Hold(KeyCode key, bool pressed) { if (pressed) held.Add(key); else held.Remove(key); }

        internal static void EndFrame() { down.Clear(); mouseDown = false; }
        internal static void Clear() { EndFrame(); held.Clear(); }
    }

    /// <summary>Saved to the file named by UNITY_PLAYERPREFS (default PlayerPrefs.prefs here); read on first use.</summary>
    public static class PlayerPrefs
    {
        static Dictionary<string, object> data;

        static string FilePath { get { return Environment.GetEnvironmentVariable("UNITY_PLAYERPREFS") ?? "PlayerPrefs.prefs"; } }

        static Dictionary<string, object> Data
        {
            get
            {
                if (data != null) return data;
                data = new Dictionary<string, object>();
                if (File.Exists(FilePath))
                    foreach (var line in File.ReadAllLines(FilePath))
                    {
                        var p = line.Split('\t');
                        if (p.Length == 3) data[Unescape(p[0])] = p[1] == "i" ? int.Parse(p[2]) : (object)Unescape(p[2]);
                    }
                return data;
            }
        }

        public static int GetInt(string key, int defaultValue = 0) { return Data.TryGetValue(key, out var v) && v is int i ? i : defaultValue; }
        public static void SetInt(string key, int value) { Data[key] = value; }
        public static string GetString(string key, string defaultValue = "") { return Data.TryGetValue(key, out var v) && v is string s ? s : defaultValue; }
        public static void SetString(string key, string value) { Data[key] = value; }
        public static bool HasKey(string key) { return Data.ContainsKey(key); }
        public static void DeleteKey(string key) { Data.Remove(key); }

        /// <summary>
        /// Only this call writes the file; Unload drops unsaved changes, unlike Unity, which also
        /// writes prefs when the application quits.
        /// </summary>
        public static void Save()
        {
            if (data == null) return;
            var lines = new List<string>();
            foreach (var kv in data)
                lines.Add(Escape(kv.Key) + "\t" + (kv.Value is int ? "i\t" + kv.Value : "s\t" + Escape((string)kv.Value)));
            File.WriteAllLines(FilePath, lines);
        }

        internal static void Unload() { data = null; }
        static string Escape(string s) { return s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n"); }
        static string Unescape(string s) { return s.Replace("\\n", "\n").Replace("\\t", "\t").Replace("\\\\", "\\"); }
    }

    public static class Debug
    {
        public static void Log(object message) { Console.WriteLine(message); }
        public static void LogWarning(object message) { Console.WriteLine("Warning: " + message); }
        public static void LogError(object message) { Console.WriteLine("Error: " + message); }
    }

    /// <summary>What the host registered under a path; otherwise a blank placeholder prefab (missing art).</summary>
    public static class Resources
    {
        static readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();

        public static void Register(string path, Object asset) { assets[path] = asset; }

        /// <summary>
        /// A path with nothing registered yields, and caches, what Host.Prefab builds from the text
        /// after the last '/', so this never gives null for a missing asset as Unity does.
        /// </summary>
        public static Object Load(string path)
        {
            if (!assets.TryGetValue(path, out var asset) || asset == null)
                assets[path] = asset = Host.Prefab(path.Substring(path.LastIndexOf('/') + 1));
            return asset;
        }

        internal static void Clear() { assets.Clear(); }
    }

    public enum SystemLanguage { English, Russian, Chinese, Korean, Japanese, Spanish, French, German, Unknown }

    public static class Application
    {
        /// <summary>From the environment's language (LANG), English by default.</summary>
        public static SystemLanguage systemLanguage
        {
            get
            {
                string lang = Environment.GetEnvironmentVariable("LANG") ?? "";
                string[] codes = { "en", "ru", "zh", "ko", "ja", "es", "fr", "de" };
                int i = Array.IndexOf(codes, lang.Length >= 2 ? lang.Substring(0, 2) : "");
                // A language outside these eight codes gives English here, where Unity would
                // report that language or Unknown.
                return i < 0 ? SystemLanguage.English : (SystemLanguage)i;
            }
        }
    }

    public class TextAsset : Object
    {
        public TextAsset(string text) { this.text = text; }
        public string text { get; }
    }

    /// <summary>Downloads at once from a file or an http url on this machine; text is empty on failure.</summary>
    public class WWW
    {
        public string text { get; }

        public WWW(string url)
        {
            try
            {
                if (url.StartsWith("http://") || url.StartsWith("https://"))
                    using (var client = new System.Net.Http.HttpClient { Timeout = TimeSpan.FromSeconds(5) })
                        text = client.GetStringAsync(url).GetAwaiter().GetResult();
                else
                    text = File.ReadAllText(url.StartsWith("file://") ? url.Substring(7) : url);
            }
            catch (Exception) { text = ""; }
        }
    }

    public class AudioClip : Object
    {
        public float length = 1f;
    }

    /// <summary>Nothing is heard: a clip counts as playing until Stop or its length has passed.</summary>
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f;
        double end = -1;

        public bool isPlaying { get { return Time.timeExact < end; } }
        public void Play() { if (clip != null) end = Time.timeExact + clip.length; }
        public void Stop() { end = -1; }
        public void PlayOneShot(AudioClip oneShot) { if (oneShot != null) end = Math.Max(end, Time.timeExact + oneShot.length); }
    }

    public class Animator : Behaviour
    {
        readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();
        public void SetBool(string name, bool value) { bools[name] = value; }
        public bool GetBool(string name) { return bools.TryGetValue(name, out bool v) && v; }
    }

    public struct AnimatorStateInfo { }

    public abstract class StateMachineBehaviour : ScriptableObject
    {
        public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
    }

    [AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public abstract class PropertyAttribute : Attribute { }
    /// <summary>
    /// These constructors discard their arguments, unlike Unity, where SpaceAttribute keeps height,
    /// RangeAttribute min and max, and TooltipAttribute the tooltip as fields.
    /// </summary>
    public sealed class SpaceAttribute : PropertyAttribute { public SpaceAttribute(float height = 8f) { } }
    public sealed class RangeAttribute : PropertyAttribute { public RangeAttribute(float min, float max) { } }
    public sealed class TooltipAttribute : PropertyAttribute { public TooltipAttribute(string tooltip) { } }
    public sealed class TextAreaAttribute : PropertyAttribute { }
    [AttributeUsage(AttributeTargets.Class)] public sealed class CreateAssetMenuAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        internal Type m_Type0, m_Type1, m_Type2;
        public RequireComponent(Type type, Type type2 = null, Type type3 = null) { m_Type0 = type; m_Type1 = type2; m_Type2 = type3; }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene { public string name; }

    /// <summary>Scenes are not written: loading one records its name and logs it.</summary>
    public static class SceneManager
    {
        static string active = "";
        /// <summary>
        /// The new name is reported at once and no objects are removed, while Unity finishes the
        /// load in the next frame and unloads the current scene's objects.
        /// </summary>
        public static void LoadScene(string sceneName) { active = sceneName; Debug.Log("Scene loaded: " + sceneName); }
        public static Scene GetActiveScene() { return new Scene { name = active }; }
        internal static void Clear() { active = ""; }
    }
}
