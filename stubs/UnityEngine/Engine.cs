// Stand-in for the Unity engine (not rebuilt): the player loop that Unity runs and the host drives.
// Engine is the stand-in's own entry point, since Unity's loop has no public API: the example and
// the tests call Reset for an empty scene and Step or Run for frames.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        internal static List<GameObject> objects = new List<GameObject>();
        internal static List<Object> destroyQueue = new List<Object>();
        internal static List<Coroutine> coroutines = new List<Coroutine>();
        static Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();

        // Seconds that one frame lasts before Time.timeScale applies.
        public static float frameTime = 1f / 60f;

        // Builds the scene of a level that Application.LoadLevel loads, as the editor's scene would.
        public static Action<int> sceneBuilder;

        internal static bool loading;

        // Loads a scene as Unity does: build makes the objects and sets their inspector values, and
        // only then do the new objects wake (Awake, OnEnable).
        public static void LoadScene(Action build)
        {
            int first = objects.Count;
            loading = true;
            try { build(); }
            finally { loading = false; }
            foreach (GameObject go in objects.GetRange(first, objects.Count - first))
                if (go.transform.parent == null && go.activeSelf) Activate(go, true);
        }

        // An empty scene, fresh input and time, and PlayerPrefs read from this file.
        public static void Reset(string playerPrefsPath)
        {
            foreach (GameObject go in objects)
            {
                go.destroyed = true;
                foreach (Component c in go.components) c.destroyed = true;
            }
            objects.Clear();
            destroyQueue.Clear();
            coroutines.Clear();
            Time.Reset();
            Input.Reset();
            Application.Reset();
            AudioListener.pause = false;
            AudioListener.volume = 1f;
            QualitySettings.masterTextureLimit = 0;
            UICameraReset();
            PlayerPrefs.Open(playerPrefsPath);
        }
        static void UICameraReset()
        {
            Type t = Type.GetType("UICamera");
            if (t != null) t.GetField("hoveredObject").SetValue(null, null);
        }

        public static void Run(int frames) { for (int i = 0; i < frames; i++) Step(); }

        public static void Step()
        {
            Time.BeginFrame(frameTime);
            foreach (Component c in Live())
                if (!c.started && IsEnabled(c))
                {
                    c.started = true;
                    object result = Invoke(c, "Start", null);
                    if (result is IEnumerator) ((MonoBehaviour)c).StartCoroutine((IEnumerator)result);
                }
            // Each Step runs FixedUpdate exactly once, just before Update, whatever Time.timeScale
            // is; Unity instead runs FixedUpdate on its own fixed timestep, so a frame can have
            // none or several.
            foreach (string message in new string[] { "FixedUpdate", "Update" })
                foreach (Component c in Live())
                    if (c.started && IsEnabled(c)) Call(c, message, null);
            foreach (Coroutine co in coroutines.ToArray())
                if (co.owner && co.owner.gameObject.activeInHierarchy && co.frame < Time.frameCount && Time.time >= co.waitUntil) co.Advance();
            foreach (Component c in Live())
                if (c.started && IsEnabled(c)) Call(c, "LateUpdate", null);
            EndFrame();
            Input.EndFrame();
            Application.EndFrame();
        }

        static List<Component> Live()
        {
            List<Component> live = new List<Component>();
            foreach (GameObject go in objects.ToArray())
                if (go.activeInHierarchy) live.AddRange(go.components);
            return live;
        }
        static bool IsEnabled(Component c)
        {
            Behaviour b = c as Behaviour;
            return c && c.gameObject.activeInHierarchy && (b == null || b.enabled);
        }

        internal static void EndFrame()
        {
            while (destroyQueue.Count > 0)
            {
                Object obj = destroyQueue[0];
                destroyQueue.RemoveAt(0);
                if (!obj) continue;
                GameObject go = obj as GameObject;
                if (go != null)
                {
                    if (go.transform.parent != null) go.transform.parent.children.Remove(go.transform);
                    DestroyTree(go);
                }
                else DestroyComponent((Component)obj);
            }
        }
        static void DestroyTree(GameObject go)
        {
            foreach (Transform child in go.transform.children.ToArray()) DestroyTree(child.gameObject);
            for (int k = go.components.Count - 1; k >= 0; k--) DestroyComponent(go.components[k]);
            go.destroyed = true;
            objects.Remove(go);
        }
        static void DestroyComponent(Component c)
        {
            if (c.awoken && IsEnabled(c)) Call(c, "OnDisable", null);
            if (c.awoken) Call(c, "OnDestroy", null);
            c.destroyed = true;
            c.gameObject.components.Remove(c);
            coroutines.RemoveAll(co => co.owner == c);
        }

        // Removes every object that DontDestroyOnLoad did not keep.
        internal static void UnloadScene()
        {
            foreach (GameObject go in objects.ToArray())
                if (go.transform.parent == null && !go.keptOnLoad) destroyQueue.Add(go);
            EndFrame();
        }

        internal static void Activate(GameObject go, bool active)
        {
            foreach (Component c in go.components.ToArray())
            {
                if (active) Wake(c);
                else if (c.awoken && (!(c is Behaviour) || ((Behaviour)c).enabled))
                {
                    Call(c, "OnDisable", null);
                    coroutines.RemoveAll(co => co.owner == c);
                }
            }
            foreach (Transform child in go.transform.children.ToArray())
                if (child.gameObject.activeSelf) Activate(child.gameObject, active);
        }

        internal static void Wake(Component c)
        {
            if (!c.awoken)
            {
                c.awoken = true;
                Call(c, "Awake", null);
            }
            if (c && c.gameObject.activeInHierarchy && (!(c is Behaviour) || ((Behaviour)c).enabled)) Call(c, "OnEnable", null);
        }

        internal static bool Call(Component c, string name, object value)
        {
            if (FindMethod(c.GetType(), name) == null) return false;
            Invoke(c, name, value);
            return true;
        }

        static object Invoke(Component c, string name, object value)
        {
            MethodInfo m = FindMethod(c.GetType(), name);
            if (m == null) return null;
            try
            {
                // An exception thrown inside a message is rethrown here and stops the whole Step,
                // whereas Unity logs it and goes on with the other scripts and the rest of the
                // frame.
                return m.Invoke(c, m.GetParameters().Length == 0 ? null : new object[] { value });
            }
            catch (TargetInvocationException e)
            {
                System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                return null;
            }
        }

        static MethodInfo FindMethod(Type type, string name)
        {
            string key = type.FullName + "." + name;
            MethodInfo found;
            if (methods.TryGetValue(key, out found)) return found;
            for (Type t = type; t != null && found == null; t = t.BaseType)
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (m.Name == name && m.GetParameters().Length <= 1) { found = m; break; }
            methods[key] = found;
            return found;
        }
    }

    public static class Time
    {
        public static float timeScale = 1f;
        public static float deltaTime { get; private set; }
        public static float time { get; private set; }
        public static float realtimeSinceStartup { get; private set; }
        public static int frameCount { get; private set; }

        internal static void Reset() { timeScale = 1f; deltaTime = 0; time = 0; realtimeSinceStartup = 0; frameCount = 0; }
        internal static void BeginFrame(float frame)
        {
            // deltaTime keeps this scaled frame length during FixedUpdate too, while Unity reports
            // the fixed timestep there.
            deltaTime = frame * timeScale;
            time += deltaTime;
            // Real time here grows by the fixed frame length, not by the wall clock as in Unity.
            realtimeSinceStartup += frame;
            frameCount++;
        }
    }

    public class YieldInstruction { }

    public class WaitForSeconds : YieldInstruction
    {
        internal float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal float waitUntil;
        internal int frame;
        Stack<IEnumerator> stack = new Stack<IEnumerator>();

        internal Coroutine(MonoBehaviour owner, IEnumerator routine) { this.owner = owner; stack.Push(routine); }

        // Runs to the next yield; WaitForSeconds counts game time, anything else waits one frame.
        internal void Advance()
        {
            frame = Time.frameCount;
            while (stack.Count > 0)
            {
                if (!stack.Peek().MoveNext()) { stack.Pop(); continue; }
                object current = stack.Peek().Current;
                if (current is IEnumerator) { stack.Push((IEnumerator)current); continue; }
                // Every yielded value other than WaitForSeconds or an enumerator waits one frame
                // here; Unity waits for a yielded Coroutine to finish, and for WaitForEndOfFrame
                // until the frame has rendered.
                waitUntil = current is WaitForSeconds ? Time.time + ((WaitForSeconds)current).seconds : 0f;
                return;
            }
            Engine.coroutines.Remove(this);
        }
    }
}
