// Stand-in for the Unity engine (not rebuilt): input, logging, application, saved preferences,
// resources, audio, camera, lights and the other engine parts the scripts call. Input, SystemInfo
// and the Resources folder are set by the host (the example or a test), as the device would.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public enum KeyCode { None, Escape, Space, Return, UpArrow, DownArrow, LeftArrow, RightArrow }
    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public struct Touch
    {
        public Vector2 position;
        public Vector2 deltaPosition;
        public TouchPhase phase;
    }

    public static class Input
    {
        public static Vector3 mousePosition;
        public static Vector3 acceleration;
        static bool[] mouse = new bool[3], mouseBefore = new bool[3];
        static HashSet<KeyCode> keys = new HashSet<KeyCode>(), keysBefore = new HashSet<KeyCode>();
        static Dictionary<string, float> axes = new Dictionary<string, float>();
        static List<Touch> touches = new List<Touch>();

        // The device's side: what the host sets.
        public static void SetMouseButton(int button, bool down) { mouse[button] = down; }
        public static void SetKey(KeyCode key, bool down) { if (down) keys.Add(key); else keys.Remove(key); }
        public static void SetAxis(string axisName, float value) { axes[axisName] = value; }
        public static void SetTouches(params Touch[] current) { touches = new List<Touch>(current); }

        public static bool GetMouseButton(int button) { return mouse[button]; }
        public static bool GetMouseButtonDown(int button) { return mouse[button] && !mouseBefore[button]; }
        public static bool GetMouseButtonUp(int button) { return !mouse[button] && mouseBefore[button]; }
        public static bool GetKey(KeyCode key) { return keys.Contains(key); }
        public static bool GetKeyDown(KeyCode key) { return keys.Contains(key) && !keysBefore.Contains(key); }
        public static float GetAxis(string axisName) { float v; return axes.TryGetValue(axisName, out v) ? v : 0f; }
        public static int touchCount { get { return touches.Count; } }
        public static Touch GetTouch(int index) { return touches[index]; }

        internal static void EndFrame()
        {
            Array.Copy(mouse, mouseBefore, mouse.Length);
            keysBefore = new HashSet<KeyCode>(keys);
        }
        internal static void Reset()
        {
            mouse = new bool[3]; mouseBefore = new bool[3];
            keys.Clear(); keysBefore.Clear(); axes.Clear(); touches.Clear();
            mousePosition = Vector3.zero; acceleration = Vector3.zero;
        }
    }

    public static class Debug
    {
        public static bool isDebugBuild;
        public static void Log(object message) { Console.Error.WriteLine(message); }
        public static void LogError(object message) { Console.Error.WriteLine("Error: " + message); }
        /// <summary>
        /// An empty body: nothing is drawn, while Unity draws the line in the scene view.
        /// </summary>
        public static void DrawLine(Vector3 start, Vector3 end) { }
    }

    public static class Application
    {
        public static bool isEditor;
        // What the player was asked to do, for the host to carry out.
        public static bool quitRequested;
        public static List<string> openedURLs = new List<string>();
        public static int loadedLevel { get; private set; }
        static int levelToLoad = -1;

        // As Unity does when the game quits, what PlayerPrefs hold is written.
        public static void Quit() { PlayerPrefs.Save(); quitRequested = true; }
        public static void OpenURL(string url) { openedURLs.Add(url); }
        // As in Unity, the level loads at the end of the frame.
        public static void LoadLevel(int index) { levelToLoad = index; }

        internal static void EndFrame()
        {
            if (levelToLoad < 0) return;
            loadedLevel = levelToLoad;
            levelToLoad = -1;
            Engine.UnloadScene();
            if (Engine.sceneBuilder != null) Engine.LoadScene(delegate { Engine.sceneBuilder(loadedLevel); });
        }
        internal static void Reset() { quitRequested = false; openedURLs.Clear(); loadedLevel = 0; levelToLoad = -1; }
    }

    public static class PlayerPrefs
    {
        static Dictionary<string, object> values = new Dictionary<string, object>();
        static string path;

        // Reads what the last Save wrote to this file.
        internal static void Open(string file)
        {
            path = file;
            values.Clear();
            if (!File.Exists(path)) return;
            foreach (string line in File.ReadAllLines(path))
            {
                string[] parts = line.Split('\t');
                string key = Uri.UnescapeDataString(parts[1]), text = Uri.UnescapeDataString(parts[2]);
                if (parts[0] == "i") values[key] = int.Parse(text);
                else if (parts[0] == "f") values[key] = float.Parse(text, System.Globalization.CultureInfo.InvariantCulture);
                else values[key] = text;
            }
        }
        public static void Save()
        {
            List<string> lines = new List<string>();
            foreach (KeyValuePair<string, object> pair in values)
            {
                string kind = pair.Value is int ? "i" : pair.Value is float ? "f" : "s";
                string text = pair.Value is float ? ((float)pair.Value).ToString("R", System.Globalization.CultureInfo.InvariantCulture) : pair.Value.ToString();
                lines.Add(kind + "\t" + Uri.EscapeDataString(pair.Key) + "\t" + Uri.EscapeDataString(text));
            }
            File.WriteAllLines(path, lines);
        }

        public static void SetString(string key, string value) { values[key] = value ?? ""; }
        public static void SetInt(string key, int value) { values[key] = value; }
        public static void SetFloat(string key, float value) { values[key] = value; }
        public static string GetString(string key) { return GetString(key, ""); }
        public static string GetString(string key, string defaultValue) { object v; return values.TryGetValue(key, out v) && v is string ? (string)v : defaultValue; }
        public static int GetInt(string key) { return GetInt(key, 0); }
        public static int GetInt(string key, int defaultValue) { object v; return values.TryGetValue(key, out v) && v is int ? (int)v : defaultValue; }
        public static float GetFloat(string key) { return GetFloat(key, 0f); }
        public static float GetFloat(string key, float defaultValue) { object v; return values.TryGetValue(key, out v) && v is float ? (float)v : defaultValue; }
    }

    public static class Resources
    {
        // The project's Resources folder, by path, as the host ships it.
        public static Dictionary<string, Object> folder = new Dictionary<string, Object>();
        public static Object Load(string path) { Object o; return folder.TryGetValue(path, out o) ? o : null; }
        /// <summary>
        /// Does nothing here. Unity frees unreferenced assets and returns an AsyncOperation.
        /// </summary>
        public static void UnloadUnusedAssets() { }
    }

    public static class QualitySettings { public static int masterTextureLimit; }

    public static class SystemInfo
    {
        public static int systemMemorySize = (int)(GC.GetGCMemoryInfo().TotalAvailableMemoryBytes / (1024 * 1024));
        /// <summary>
        /// A fixed 0, while Unity reports the device's video memory in megabytes.
        /// </summary>
        public static int graphicsMemorySize = 0;
    }

    public static class Screen
    {
        /// <summary>
        /// Fixed sizes that nothing in the stub changes. Unity reports the real screen or window.
        /// </summary>
        public static int width = 1280;
        public static int height = 720;
    }

    public sealed class AudioClip : Object
    {
        public float length { get; private set; }
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            AudioClip clip = new AudioClip();
            clip.name = name;
            clip.length = (float)lengthSamples / frequency;
            return clip;
        }
    }

    public static class AudioListener
    {
        public static bool pause;
        public static float volume = 1f;
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public int timeSamples;
        public bool mute;
        public float volume = 1f;
        public float pitch = 1f;
        public float minDistance = 1f;
        public float maxDistance = 500f;
        public bool playOnAwake = true;
        public bool loop;
        public bool ignoreListenerVolume;
        bool playing;
        float startedAt;

        // A clip plays for its length in real time, then stops unless it loops.
        public bool isPlaying { get { return playing && clip != null && (loop || Time.realtimeSinceStartup - startedAt < clip.length); } }
        public void Play() { playing = true; startedAt = Time.realtimeSinceStartup; }
        public void Stop() { playing = false; }
        void OnEnable() { if (playOnAwake && !playing) Play(); }
    }

    public class Camera : Behaviour
    {
        public static Camera main
        {
            get
            {
                foreach (Camera c in (Camera[])Object.FindObjectsOfType(typeof(Camera)))
                    if (c.enabled && c.gameObject.tag == "MainCamera") return c;
                return null;
            }
        }
    }

    public class Animation : Behaviour { }

    public enum LightShadows { None, Hard, Soft }
    public class Light : Behaviour { public LightShadows shadows; }

    public class ParticleSystem : Component
    {
        public Color startColor = Color.white;
        public bool isPlaying { get; private set; }
        public void Play() { isPlaying = true; }
        public void Stop() { isPlaying = false; }
    }

    public class PhysicMaterial : Object { }
    public class Collider : Component { public PhysicMaterial sharedMaterial; }
    public struct ContactPoint { public Vector3 point; public Vector3 normal; }

    // What the physics engine hands the collision messages.
    public class Collision
    {
        public ContactPoint[] contacts = new ContactPoint[0];
        public Collider collider;
        public Vector3 relativeVelocity;
    }
}
