// The host's part: builds each scene as the Unity editor's scene holds it (objects, components,
// inspector values and references), runs frames through the engine stand-in, takes the player's
// input as lines on standard input and prints what the screen shows.
using System;
using System.Collections.Generic;
using UnityEngine;

public static class Program
{
    /// <summary>
    /// Per-frame steps keyed by object name, or by name plus " turn" for a yaw in degrees. The move
    /// and turn commands set them, and Frame applies them until a later command replaces them.
    /// </summary>
    static Dictionary<string, Vector3> moving = new Dictionary<string, Vector3>();

    public static void Main()
    {
        // Starts the engine from the saved preferences file before any scene is built, so the menu
        // reads stored values.
        Engine.Reset("PlayerPrefs.txt");
        // Later loads call Scenes.Build with the level index; the first load builds level 0, the
        // menu, directly.
        Engine.sceneBuilder = Scenes.Build;
        Engine.LoadScene(delegate { Scenes.Build(0); });
        Scenes.AfterLoad();

        List<string> lines = new List<string>();
        // Lines are read only when input is redirected, so a run without piped lines falls back to
        // the demo script.
        string line;
        while (Console.IsInputRedirected && (line = Console.ReadLine()) != null) lines.Add(line);
        if (lines.Count == 0) lines = Scenes.Demo();
        // Each line is split on single spaces, so "move Car 0 0 2" gives five words; a doubled
        // space makes an empty word that shifts the arguments.
        foreach (string command in lines) Do(command.Trim().Split(' '));
    }

    static void Do(string[] w)
    {
        switch (w[0])
        {
            case "run": for (int i = 0; i < int.Parse(w[1]); i++) Frame(); break;
            // Find returns null for missing or inactive objects, so clicking a hidden widget
            // throws; a widget with no OnClick handler is ignored.
            case "click": GameObject.Find(w[1]).SendMessage("OnClick", null, SendMessageOptions.DontRequireReceiver); Frame(); break;
            case "mouse":
                Input.SetMouseButton(0, w[1] == "down");
                // Without coordinates the pointer stays where it was.
                if (w.Length > 3) Input.mousePosition = new Vector3(F(w[2]), F(w[3]), 0);
                break;
            case "mousemove":
                Input.SetAxis("Mouse X", F(w[1]));
                Input.SetAxis("Mouse Y", F(w[2]));
                // The axes carry this move's delta, and the pointer position adds the same delta
                // to where it was.
                Input.mousePosition += new Vector3(F(w[1]), F(w[2]), 0);
                break;
            case "scroll": Input.SetAxis("Mouse ScrollWheel", F(w[1])); break;
            case "touch":
                // "touch end" leaves no touches; any other touch is one moving finger at (x, y)
                // with delta (dx, dy).
                if (w[1] == "end") { Input.SetTouches(); break; }
                Touch t = new Touch();
                t.position = new Vector2(F(w[1]), F(w[2]));
                t.deltaPosition = new Vector2(F(w[3]), F(w[4]));
                t.phase = TouchPhase.Moved;
                Input.SetTouches(t);
                break;
            case "key":
                // The name must match a KeyCode member exactly, as in "Escape"; the key is held
                // for one frame, then released for one.
                KeyCode key = (KeyCode)Enum.Parse(typeof(KeyCode), w[1]);
                Input.SetKey(key, true);
                Frame();
                Input.SetKey(key, false);
                Frame();
                break;
            case "tilt": Input.acceleration = new Vector3(F(w[1]), 0, 0); break;
            // "move Car 0 0 2" moves the car 2 units along its own forward axis every frame.
            case "move": moving[w[1]] = new Vector3(F(w[2]), F(w[3]), F(w[4])); break;
            // The suffix keeps a turn and a move for the same object in separate entries.
            case "turn": moving[w[1] + " turn"] = new Vector3(0, F(w[2]), 0); break;
            case "show": Show(w); break;
            case "press":
            case "release":
                Input.SetMouseButton(0, w[0] == "press");
                // The bool argument tells the receiver a press from a release, matching the mouse
                // button set just before.
                GameObject.Find(w[1]).SendMessage("OnPress", w[0] == "press", SendMessageOptions.DontRequireReceiver);
                Frame();
                break;
            case "throttle": Scenes.Throttle(F(w[1])); Frame(); break;
            case "car": Console.WriteLine("car throttle " + GameObject.Find("Car").GetComponent<CarController>().throttle); break;
            default: Console.WriteLine("? " + string.Join(" ", w)); break;
        }
    }

    // One frame, with each moving object stepped first, as the physics would move it.
    static void Frame()
    {
        foreach (KeyValuePair<string, Vector3> m in moving)
        {
            // Both keys of an object map back to the same name; objects that are not found are
            // skipped.
            GameObject go = GameObject.Find(m.Key.Replace(" turn", ""));
            if (go == null) continue;
            // The yaw is multiplied on the left, so the turn is about the world's up axis.
            // Translate moves in the object's own axes, so an object that both moves and turns
            // drives a curve.
            if (m.Key.EndsWith(" turn")) go.transform.rotation = Quaternion.Euler(0, m.Value.y, 0) * go.transform.rotation;
            else go.transform.Translate(m.Value.x, m.Value.y, m.Value.z);
        }
        // Read before the step so a load during the step can be noticed afterwards.
        int level = Application.loadedLevel;
        Engine.Step();
        if (Application.loadedLevel != level) Scenes.AfterLoad();
        Scenes.AfterFrame();
        // Exits the whole process, so commands after the quit never run.
        if (Application.quitRequested) { Console.WriteLine("the game quit"); Environment.Exit(0); }
    }

    // The labels and sprites on screen, then the objects asked for.
    static void Show(string[] w)
    {
        string screen = "frame " + Time.frameCount + ":";
        // Empty texts and empty sprite names are left out.
        foreach (UILabel label in (UILabel[])UnityEngine.Object.FindObjectsOfType(typeof(UILabel)))
            if (label.text != "") screen += " [" + label.name + ": " + label.text.Replace("\n", " ") + "]";
        foreach (UISprite sprite in (UISprite[])UnityEngine.Object.FindObjectsOfType(typeof(UISprite)))
            if (sprite.spriteName != "") screen += " [" + sprite.name + " sprite: " + sprite.spriteName + "]";
        Console.WriteLine(screen);
        for (int i = 1; i < w.Length; i++) Console.WriteLine("  " + Describe(w[i]));
    }

    public static string Describe(string name)
    {
        GameObject go = GameObject.Find(name);
        // Find also returns null for inactive objects, and those are reported as hidden.
        if (go == null) return name + " hidden";
        Transform t = go.transform;
        // The position is local to the parent, while the angles are world angles; each is shown to
        // one decimal place.
        return string.Format("{0} at ({1:F1}, {2:F1}, {3:F1}) turned ({4:F1}, {5:F1}, {6:F1})", name,
            t.localPosition.x, t.localPosition.y, t.localPosition.z, t.eulerAngles.x, t.eulerAngles.y, t.eulerAngles.z);
    }

    /// <summary>
    /// The invariant culture keeps "1.5" parsing as one and a half whatever the machine's locale.
    /// </summary>
    static float F(string s) { return float.Parse(s, System.Globalization.CultureInfo.InvariantCulture); }
}
