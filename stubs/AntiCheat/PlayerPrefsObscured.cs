// Stand-in for the Anti-Cheat Toolkit's PlayerPrefsObscured: a replacement kept in PlayerPrefs with
// the calls the game makes. It hides nothing.
using UnityEngine;

namespace CodeStage.AntiCheat
{
    public static class PlayerPrefsObscured
    {
        public static float GetFloat(string key, float defaultValue) { return PlayerPrefs.GetFloat(key, defaultValue); }
        public static string GetString(string key, string defaultValue) { return PlayerPrefs.GetString(key, defaultValue); }
        public static int GetInt(string key, int defaultValue) { return PlayerPrefs.GetInt(key, defaultValue); }
        public static void SetFloat(string key, float value) { PlayerPrefs.SetFloat(key, value); }
        public static void SetString(string key, string value) { PlayerPrefs.SetString(key, value); }
        public static void SetInt(string key, int value) { PlayerPrefs.SetInt(key, value); }
        public static void Save() { PlayerPrefs.Save(); }
    }
}
