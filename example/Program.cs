// The start: a console host that does the engine's part for the game's scripts. It builds each
// scene they expect (Scenes.cs), loads Home, runs frames and passes on what a player does, one
// command a line on standard input; end of input ends the run.
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

static class Program
{
    /// <summary>
    /// Register must come before LoadScene(0), since it is what gives index 0 to Home. One frame is
    /// stepped before the first command is read, and each nonblank line gets exactly one reply
    /// prefixed with "&gt; "; blank or all-space lines get none.
    /// </summary>
    static void Main()
    {
        Scenes.Register();
        SceneManager.LoadScene(0);
        Engine.Step();
        for (string line; (line = Console.ReadLine()) != null;)
        {
            string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (words.Length > 0) Console.WriteLine("> " + Command(words));
        }
    }

    /// <summary>
    /// Invariant culture, so "0.5" parses as a half whatever the machine's locale.
    /// </summary>
    static float Number(string text) => float.Parse(text, CultureInfo.InvariantCulture);

    /// <summary>
    /// Dispatches on the first word, and later words are arguments read by position: "touch 120
    /// 300" sets one touch at screen (120, 300).
    /// </summary>
    static string Command(string[] w)
    {
        switch (w[0])
        {
            case "frames":
                return "ran " + Frames(int.Parse(w[1])) + " frames";
            case "wait":
                // Seconds become frames at 30 a second, rounded: "wait 1.5" runs 45 frames, while
                // "wait 0.01" rounds 0.3 down to 0 and runs none.
                return "waited " + w[1] + " s, " + Frames((int)Math.Round(Number(w[1]) * 30)) + " frames";
            case "click":
                return Click(w[1]);
            case "touch":
                // A touch is a count of one plus a mouse position; release only zeroes the count,
                // so the last position stays set.
                Input.touchCount = 1;
                Input.mousePosition = new Vector3(Number(w[1]), Number(w[2]), 0);
                return "touching " + w[1] + " " + w[2];
            case "release":
                Input.touchCount = 0;
                return "released";
            case "tilt":
                Input.acceleration = new Vector3(Number(w[1]), Number(w[2]), 0);
                return "tilted " + w[1] + " " + w[2];
            case "set":
            case "call":
                // Everything after the path is joined back with single spaces into one value, so a
                // text argument may hold spaces; with no value, call looks for a method with no
                // parameters.
                return Member(w[0], w[1], w.Length > 2 ? string.Join(" ", w.Skip(2)) : null);
            case "scene":
                SceneManager.LoadScene(w[1]);
                Frames(1);
                return "scene " + SceneManager.GetActiveScene().name;
            case "place":
                // Every scene builder clears Build.prefabs and only Home and the level editor
                // refill it, so "place Key 1 0 1" answers "no prefab Key" once Game is loaded.
                if (!Build.prefabs.TryGetValue(w[1], out GameObject prefab)) return "no prefab " + w[1];
                GameObject piece = null;
                // The clone is captured through a local so the reply can name it after Engine.Run
                // returns.
                Engine.Run(() => (piece = UnityEngine.Object.Instantiate(prefab)).transform.position = new Vector3(Number(w[2]), Number(w[3]), Number(w[4])));
                return "placed " + piece.name + " at " + piece.transform.position;
            case "show":
                return Show();
            case "map":
                return Map();
            case "prefs":
                return "prefs\n" + string.Join("\n", PlayerPrefs.Entries);
            default:
                return "unknown command " + w[0];
        }
    }

    static int Frames(int count)
    {
        for (int i = 0; i < count; i++) Engine.Step();
        return count;
    }

    /// <summary>A button on screen: on an active object, and interactable.</summary>
    static string Click(string name)
    {
        // The first active object of that name that carries a Button wins; an inactive object of
        // the same name, such as a button in a closed window, is passed over.
        Button button = Engine.Objects.Where(o => o.name == name && o.activeInHierarchy).Select(o => o.GetComponent<Button>()).FirstOrDefault(b => b != null);
        if (button == null) return "no button " + name + " on screen";
        if (!button.interactable) return name + " is not interactable";
        Engine.Run(button.onClick.Invoke);
        return "clicked " + name;
    }

    /// <summary>set OBJECT.Component.field VALUE or call OBJECT.Component.Method [ARG].</summary>
    static string Member(string verb, string path, string value)
    {
        string[] parts = path.Split('.');
        // All but the last two parts form the object name, so a dotted object name still works:
        // "set Ball.MouseMove2D.tiltSpeed 6" gives object Ball, component MouseMove2D and field
        // tiltSpeed.
        string objectName = string.Join(".", parts.Take(parts.Length - 2));
        Component component = Engine.Objects.Where(o => o.name == objectName).SelectMany(o => o.GetComponents<Component>())
            .FirstOrDefault(c => c.GetType().Name == parts[^2]);
        if (component == null) return "no " + parts[^2] + " on " + objectName;
        const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
        if (verb == "set")
        {
            FieldInfo field = component.GetType().GetField(parts[^1], flags);
            if (field == null) return "no field " + path;
            // Convert.ChangeType turns the text into the field's type, "6" into an int or a float;
            // the reply reads the field back, so it shows the stored value.
            field.SetValue(component, Convert.ChangeType(value, field.FieldType, CultureInfo.InvariantCulture));
            return "set " + path + " = " + field.GetValue(component);
        }
        // Of the methods with that name, the first with zero parameters (no value) or one (a
        // value) is taken.
        MethodInfo method = component.GetType().GetMethods(flags).FirstOrDefault(m => m.Name == parts[^1] && m.GetParameters().Length == (value == null ? 0 : 1));
        if (method == null) return "no method " + path;
        object[] args = value == null ? new object[0] : new[] { Convert.ChangeType(value, method.GetParameters()[0].ParameterType, CultureInfo.InvariantCulture) };
        object result = null;
        Engine.Run(() =>
        {
            try
            {
                // Reflection wraps whatever the method throws; reporting the inner message keeps
                // the run going and puts the real cause in the reply.
                result = method.Invoke(component, args);
            }
            catch (TargetInvocationException e)
            {
                result = "Exception: " + e.InnerException.Message;
            }
        });
        return "called " + path + (result == null ? "" : ": " + result);
    }

    /// <summary>The scene, its active windows, texts, images, buttons, what played, the ball and the timer.</summary>
    static string Show()
    {
        StringBuilder s = new StringBuilder("scene " + SceneManager.GetActiveScene().name);
        foreach (GameObject o in Engine.Objects)
        {
            // A window is listed by name when it is active; inactive objects then add nothing more
            // to this first pass.
            if (o.activeInHierarchy && o.name.EndsWith("Window")) s.Append("\nwindow " + o.name);
            if (!o.activeInHierarchy) continue;
            foreach (Text t in o.GetComponents<Component>().OfType<Text>()) s.Append("\ntext " + o.name + ": " + t.text);
            foreach (Image i in o.GetComponents<Component>().OfType<Image>()) s.Append("\nimage " + o.name + ": " + i.sprite?.name + (i.enabled ? "" : " (hidden)"));
            foreach (Button b in o.GetComponents<Component>().OfType<Button>()) s.Append("\nbutton " + o.name + ": " + (b.interactable ? "on" : "off"));
        }
        foreach (GameObject o in Engine.Objects)
        {
            // This pass has no active check, so an animation or sound that has played at least
            // once is reported even under a closed window.
            foreach (Animation a in o.GetComponents<Component>().OfType<Animation>().Where(a => a.plays > 0)) s.Append("\nanim " + o.name + ": " + a.lastPlayed);
            foreach (AudioSource a in o.GetComponents<Component>().OfType<AudioSource>().Where(a => a.plays > 0)) s.Append("\nsound " + o.name + ": " + (a.isPlaying ? "playing" : "paused"));
        }
        GameObject ball = GameObject.Find("Ball");
        if (ball != null) s.Append("\nball " + ball.transform.position);
        LevelEngine engine = GameObject.Find("LevelEngine")?.GetComponent<LevelEngine>();
        if (engine != null) s.Append(FormattableString.Invariant($"\ntimer {engine.timePassed:F1} of {engine.timeLimit} {(engine.timerOn ? "running" : "stopped")}, keys {LevelEngine.keys}, coins {LevelEngine.Artefacts}"));
        return s.ToString();
    }

    /// <summary>The maze from above, far side first: # wall, L lock, K key, E energy, C coin, A arrow, O obstacle, X End, @ ball.</summary>
    static string Map()
    {
        // Names win over tags, so Ball and End get their marks whatever their tag; any other tag
        // maps to a space and is dropped.
        var marks = Engine.Objects.Where(o => o.activeInHierarchy).Select(o => (o, mark: o.name == "Ball" ? '@' : o.name == "End" ? 'X' : o.tag switch
        {
            "mazeElement" => '#', "Lock" => 'L', "Key" => 'K', "Energy" => 'E', "Artefact" => 'C', "GroundArrow" => 'A', "Obstacle" => 'O', _ => ' '
        })).Where(m => m.mark != ' ').ToList();
        if (marks.Count == 0) return "map: empty";
        int X(GameObject o) => (int)Math.Round(o.transform.position.x);
        int Z(GameObject o) => (int)Math.Round(o.transform.position.z);
        int minX = marks.Min(m => X(m.o)), maxX = marks.Max(m => X(m.o)), minZ = marks.Min(m => Z(m.o)), maxZ = marks.Max(m => Z(m.o));
        // The grid spans only the marked cells, one column per x and one row per z, each starting
        // as '.'. Marks at x 0..8 and z -1..11 give 13 rows of 9.
        char[][] rows = Enumerable.Range(0, maxZ - minZ + 1).Select(_ => Enumerable.Repeat('.', maxX - minX + 1).ToArray()).ToArray();
        // Walls are drawn first, so a piece or the ball on a wall cell overwrites the #.
        foreach (var (o, mark) in marks.OrderBy(m => m.mark == '#' ? 0 : 1)) rows[Z(o) - minZ][X(o) - minX] = mark;
        // Rows are reversed so the highest z prints first, which is why the header gives z from
        // max to min.
        return "map x " + minX + ".." + maxX + ", z " + maxZ + ".." + minZ + "\n" + string.Join("\n", rows.Reverse().Select(r => new string(r)));
    }
}
