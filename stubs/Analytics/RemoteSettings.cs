// Stands in for Unity Remote Settings (UnityEngine.RemoteSettings): no server here, so every key answers
// the given default (or 0 / false / "").
namespace UnityEngine
{
    public static class RemoteSettings
    {
        public static int GetInt(string key, int defaultValue = 0) { return defaultValue; }
        public static bool GetBool(string key, bool defaultValue = false) { return defaultValue; }
        public static string GetString(string key, string defaultValue = "") { return defaultValue; }
    }
}
