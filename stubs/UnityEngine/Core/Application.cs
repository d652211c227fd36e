// Stands in for UnityEngine.Application, Debug (to stderr), PlayerPrefs (a JSON file in persistentDataPath),
// Resources (TextAssets from Resources/ beside the program), TextAsset and ScriptableObject.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Newtonsoft.Json;

namespace UnityEngine
{
    public enum RuntimePlatform { OSXEditor, OSXPlayer, WindowsPlayer, WindowsEditor, IPhonePlayer, Android, LinuxPlayer, LinuxEditor }
    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }
    public enum LogType { Error, Assert, Warning, Log, Exception }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);
        public static event LogCallback logMessageReceived;
        static bool s_InLog;

        public static string persistentDataPath { get { Directory.CreateDirectory(Engine.s_DataPath); return Engine.s_DataPath; } }
        /// <summary>
        /// These are fixed answers: never the editor, always an Android player and always this
        /// identifier, whereas Unity reports the actual platform and the app's bundle identifier.
        /// </summary>
        public static bool isEditor { get { return false; } }
        public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }
        public static string identifier { get { return "com.example.puzzle"; } }
        public static int targetFrameRate { get; set; } = -1;
        public static NetworkReachability internetReachability { get { return Engine.InternetReachability; } }
        /// <summary>
        /// Only prints the address, while Unity hands it to the system to open.
        /// </summary>
        public static void OpenURL(string url) { Console.WriteLine("OpenURL: " + url); }
        /// <summary>
        /// Only sets Engine.QuitRequested, while in a Unity player Quit ends the application.
        /// </summary>
        public static void Quit() { Engine.QuitRequested = true; }

        internal static void Reset() { logMessageReceived = null; targetFrameRate = -1; }
        internal static void RaiseLog(string condition, string stackTrace, LogType type)
        {
            if (s_InLog || logMessageReceived == null) return;
            s_InLog = true;
            try { logMessageReceived(condition, stackTrace, type); }
            finally { s_InLog = false; }
        }
    }

    public static class Debug
    {
        static void Write(LogType type, string prefix, string message, string stack)
        {
            Console.Error.WriteLine(prefix + message);
            Application.RaiseLog(message, stack, type);
        }
        static string Str(object message) { return message == null ? "Null" : message.ToString(); }

        /// <summary>
        /// Handlers of logMessageReceived get an empty stack trace from Log, LogWarning and
        /// LogError here, whereas Unity passes the calling script's trace.
        /// </summary>
        public static void Log(object message) { Write(LogType.Log, "", Str(message), ""); }
        public static void Log(object message, Object context) { Log(message); }
        public static void LogFormat(string format, params object[] args) { Log(string.Format(format, args)); }
        public static void LogWarning(object message) { Write(LogType.Warning, "Warning: ", Str(message), ""); }
        public static void LogWarning(object message, Object context) { LogWarning(message); }
        public static void LogError(object message) { Write(LogType.Error, "Error: ", Str(message), ""); }
        public static void LogError(object message, Object context) { LogError(message); }
        public static void LogException(Exception exception)
        {
            Console.Error.WriteLine("Exception: " + exception);
            Application.RaiseLog(exception.GetType().Name + ": " + exception.Message, exception.StackTrace ?? "", LogType.Exception);
        }
        public static void LogException(Exception exception, Object context) { LogException(exception); }
        /// <summary>
        /// Only prints a line, while Unity pauses the editor.
        /// </summary>
        public static void Break() { Console.Error.WriteLine("Debug.Break"); }
    }

    // Kept in memory; written to <persistentDataPath>/PlayerPrefs.json by Save (and Engine.Quit).
    public static class PlayerPrefs
    {
        internal sealed class Data
        {
            public Dictionary<string, int> ints = new Dictionary<string, int>();
            public Dictionary<string, float> floats = new Dictionary<string, float>();
            public Dictionary<string, string> strings = new Dictionary<string, string>();
        }
        internal static Data s_Data;
        static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); } }
        static Data D
        {
            get
            {
                if (s_Data == null)
                    s_Data = File.Exists(FilePath) ? JsonConvert.DeserializeObject<Data>(File.ReadAllText(FilePath)) : new Data();
                return s_Data;
            }
        }

        public static int GetInt(string key, int defaultValue = 0) { return D.ints.TryGetValue(key, out var v) ? v : defaultValue; }
        public static float GetFloat(string key, float defaultValue = 0f) { return D.floats.TryGetValue(key, out var v) ? v : defaultValue; }
        public static string GetString(string key, string defaultValue = "") { return D.strings.TryGetValue(key, out var v) ? v : defaultValue; }
        public static void SetInt(string key, int value) { DeleteKey(key); D.ints[key] = value; }
        public static void SetFloat(string key, float value) { DeleteKey(key); D.floats[key] = value; }
        public static void SetString(string key, string value) { DeleteKey(key); D.strings[key] = value; }
        public static bool HasKey(string key) { return D.ints.ContainsKey(key) || D.floats.ContainsKey(key) || D.strings.ContainsKey(key); }
        public static void DeleteKey(string key) { D.ints.Remove(key); D.floats.Remove(key); D.strings.Remove(key); }
        public static void DeleteAll() { s_Data = new Data(); }
        public static void Save() { File.WriteAllText(FilePath, JsonConvert.SerializeObject(D, Formatting.Indented)); }
    }

    public class TextAsset : Object
    {
        readonly string m_Text;
        public TextAsset() : this("") { }
        public TextAsset(string text) { m_Text = text; }
        public string text { get { return m_Text; } }
        /// <summary>
        /// Re-encodes the text that was read as a string, so a binary .bytes file does not come
        /// back byte for byte as it does from Unity.
        /// </summary>
        public byte[] bytes { get { return Encoding.UTF8.GetBytes(m_Text); } }
        public override string ToString() { return m_Text; }
    }

    public static class Resources
    {
        // Only TextAssets exist here: Resources/<path>.json, .txt or .bytes beside the program.
        public static Object Load(string path, Type systemTypeInstance)
        {
            if (!systemTypeInstance.IsAssignableFrom(typeof(TextAsset))) return null;
            foreach (var ext in new[] { ".json", ".txt", ".bytes" })
            {
                var file = Path.Combine(AppContext.BaseDirectory, "Resources", path + ext);
                if (File.Exists(file)) return new TextAsset(File.ReadAllText(file)) { name = Path.GetFileName(path) };
            }
            return null;
        }
        public static Object Load(string path) { return Load(path, typeof(Object)); }
        public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject { return (T)CreateInstance(typeof(T)); }
        public static ScriptableObject CreateInstance(Type type)
        {
            var o = (ScriptableObject)Activator.CreateInstance(type, true);
            Engine.Send(o, "Awake");
            Engine.Send(o, "OnEnable");
            return o;
        }
    }
}
