// The start (stands in for the Unity player): options, the typed commands, the screen on standard output.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("tests")]

public static class Program
{
    /// <summary>
    /// Returns 2 after printing the parse error and the usage line, and 0 once standard input ends
    /// or the player reports a quit. The screen text of each typed line is written and flushed
    /// before the next line is read, so a driver waiting on standard output always gets the full
    /// answer to one command before it sends the next.
    /// </summary>
    public static int Main(string[] args)
    {
        Player.Options options;
        try { options = Player.Options.Parse(args); }
        catch (ArgumentException e)
        {
            Console.Error.WriteLine(e.Message);
            Console.Error.WriteLine("usage: host [--device FILE] [--data DIR] [--hosts NAME=127.0.0.1:PORT[,..]]");
            return 2;
        }
        Player.Start(options);
        string line;
        // Quit is tested before reading, so a quit set by the previous command ends the loop
        // without waiting for another line; a null from ReadLine (end of input) ends it too.
        while (!Player.Quit && (line = Console.ReadLine()) != null)
        {
            string screen = Player.Run(line);
            if (screen.Length > 0)
                Console.Write(screen);
            Console.Out.Flush();
        }
        return 0;
    }
}

/// The player: loads Splash, steps frames and turns typed commands into touches and keys.
public static class Player
{
    public class Options
    {
        public string Device;
        public string Data = "playerdata";
        public Dictionary<string, string> Hosts = new Dictionary<string, string>();

        public static Options Parse(string[] args)
        {
            var o = new Options();
            for (int i = 0; i < args.Length; i++)
            {
                string value = i + 1 < args.Length ? args[i + 1] : throw new ArgumentException("missing value after " + args[i]);
                switch (args[i])
                {
                    case "--device": o.Device = value; break;
                    case "--data": o.Data = value; break;
                    case "--hosts":
                        // Empty entries are dropped, so a trailing comma is accepted. Splitting at
                        // the first '=' lets the address itself hold '='. A repeated name keeps
                        // its last address.
                        foreach (var pair in value.Split(',', StringSplitOptions.RemoveEmptyEntries))
                        {
                            int eq = pair.IndexOf('=');
                            // IndexOf gives -1 when '=' is missing and 0 for an empty name, and
                            // both are rejected.
                            if (eq <= 0) throw new ArgumentException("bad --hosts entry: " + pair);
                            o.Hosts[pair.Substring(0, eq)] = pair.Substring(eq + 1);
                        }
                        break;
                    default: throw new ArgumentException("unknown option " + args[i]);
                }
                // Skips the value consumed above, so the loop advances two arguments per option.
                i++;
            }
            return o;
        }
    }

    /// <summary>
    /// sceneLoads counts sceneLoaded events. shownLoads is the count already reported, and when the
    /// two differ Run announces the new scene.
    /// </summary>
    static int sceneLoads, shownLoads;

    /// True once `quit` was typed or the game called Application.Quit.
    public static bool Quit => quitTyped || EngineHost.QuitRequested;
    static bool quitTyped;

    /// Starts the player afresh: engine reset, data folder, host map, Android stand-in, scenes, Splash.
    public static void Start(Options o)
    {
        EngineHost.Reset(true);
        quitTyped = false;
        // CreateDirectory does nothing if the folder exists. The path is stored in absolute form.
        Directory.CreateDirectory(o.Data);
        EngineHost.DataPath = Path.GetFullPath(o.Data);
        EngineHost.HostMap.Clear();
        foreach (var h in o.Hosts)
            EngineHost.HostMap[h.Key] = h.Value;
        Device.Install(o.Device);
        sceneLoads = shownLoads = 0;
        SceneManager.sceneLoaded += (scene, mode) => sceneLoads++;
        Scenes.Register();
        PlayArea.Register();
        // Splash is loaded and two frames are stepped. shownLoads then catches up, so the Splash
        // load is not reported as a scene change by the first command.
        SceneManager.LoadScene("Splash");
        EngineHost.Step();
        EngineHost.Step();
        shownLoads = sceneLoads;
    }

    /// One typed command; returns what it printed (the screen), each line ending in a newline.
    public static string Run(string command)
    {
        var output = new StringBuilder();
        // Splitting on spaces while dropping empty entries collapses repeated spaces. A blank line
        // returns an empty screen without stepping a frame.
        string[] w = command.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (w.Length == 0)
            return "";
        try
        {
            switch (w[0])
            {
                // The tree is printed before the frame is stepped, so show reports the state the
                // previous command left.
                case "show": Show(output); EngineHost.Step(); break;
                case "click": Click(Arg(w, 1, 2), output); EngineHost.Step(); break;
                // drag PATH X Y needs at least four words, and the path is every word but the last
                // two. For "drag Red Bot 100 200", Arg takes 5-4+1=2 words, giving "Red Bot".
                case "drag": Drag(Arg(w, 1, 4), Num(w[w.Length - 2]), Num(w[w.Length - 1])); break;
                case "pick":
                    // pick PATH N uses Touchable, but slide uses Find, so a slider is not checked
                    // for zero scale. The float index is truncated by the cast, so "1.7" selects
                    // 1. The setter runs through Safe, which logs a handler's exception instead of
                    // ending the command.
                    var dropdown = Get<Dropdown>(Touchable(Arg(w, 1, 3)));
                    if (!dropdown.IsInteractable()) throw new HostError(dropdown.name + " is not interactable");
                    Safe(() => dropdown.value = (int)Num(w[w.Length - 1]), "Dropdown.onValueChanged");
                    EngineHost.Step();
                    break;
                case "slide":
                    var slider = Get<Slider>(Find(Arg(w, 1, 3)));
                    Safe(() => slider.value = Num(w[w.Length - 1]), "Slider.onValueChanged");
                    EngineHost.Step();
                    break;
                case "key": PressKey(Arg(w, 1, 2)); break;
                case "wait": EngineHost.Wait(Num(Arg(w, 1, 2))); break;
                case "android":
                    if (w.Length < 3) throw new HostError("usage: android CODE STATUS [DATA]");
                    if (!bool.TryParse(w[2], out bool status)) throw new HostError("STATUS is true or false");
                    // DATA words are rejoined with single spaces, so any repeated spaces in it are
                    // lost. CODE is parsed as a float and truncated to int.
                    Device.Send((int)Num(w[1]), status, w.Length > 3 ? string.Join(" ", w.Skip(3)) : null);
                    EngineHost.Step();
                    break;
                case "quit": quitTyped = true; break;
                default: throw new HostError("unknown command " + w[0] + " (show, click, drag, pick, slide, key, wait, android, quit)");
            }
        }
        catch (HostError e)
        {
            output.AppendLine(e.Message);
            EngineHost.Step();
        }
        // Loads are counted rather than compared by scene name, so reloading the same scene is
        // reported as well.
        if (sceneLoads != shownLoads)
        {
            // The new scene's Start messages run before its first frame is seen.
            EngineHost.Step();
            shownLoads = sceneLoads;
            output.AppendLine("[scene " + EngineHost.ActiveScene + "]");
        }
        if (EngineHost.QuitRequested)
            output.AppendLine("[quit]");
        return output.ToString();
    }

    class HostError : Exception { public HostError(string m) : base(m) { } }

    /// <summary>
    /// Throws HostError rather than returning null, so a wrong PATH for pick or slide becomes a
    /// readable screen line.
    /// </summary>
    static T Get<T>(GameObject go) where T : Component
    {
        var c = go.GetComponent<T>();
        if (c == null) throw new HostError(go.name + " has no " + typeof(T).Name);
        return c;
    }

    /// A game handler called from a touch: an exception is logged and the frame goes on, as in the engine.
    static void Safe(Action call, string what)
    {
        // HostError is rethrown so command errors still reach Run; any other exception is logged
        // with its label and swallowed.
        try { call(); }
        catch (HostError) { throw; }
        catch (Exception e) { EngineHost.Log("Exception in " + what + ": " + e); }
    }

    // The PATH argument: words 1..n-k joined (names may hold spaces, e.g. "Red Bot").
    static string Arg(string[] w, int from, int count)
    {
        // count is the least number of words the command needs, including the command word and its
        // trailing arguments. For "click OK", with count 2, Take(2-2+1) returns "OK".
        if (w.Length < count) throw new HostError("missing argument to " + w[0]);
        return string.Join(" ", w.Skip(from).Take(w.Length - count + 1));
    }

    static float Num(string s)
    {
        // Invariant culture makes "0.5" parse the same on every locale. NumberStyles.Float accepts
        // a sign, a decimal point and an exponent, but not thousands separators.
        if (!float.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out float f))
            throw new HostError("not a number: " + s);
        return f;
    }

    // ---- objects on screen ----

    /// Active objects of the scene (and those kept across scenes), breadth-first.
    static IEnumerable<GameObject> ActiveObjects()
    {
        // Roots are tested with activeInHierarchy and children with activeSelf; because a child is
        // queued only under an active parent, every object yielded is active. Breadth-first order
        // puts shallower objects first, and the #N count in Find follows this order.
        var queue = new Queue<Transform>(EngineHost.SceneRoots.Where(r => r.activeInHierarchy).Select(r => r.transform));
        while (queue.Count > 0)
        {
            var t = queue.Dequeue();
            yield return t.gameObject;
            foreach (Transform c in t)
                if (c.gameObject.activeSelf)
                    queue.Enqueue(c);
        }
    }

    /// PATH: names joined by '/', the first from anywhere among active objects (breadth-first), the
    /// rest children; a name may end in #N for the N-th object of that name (e.g. two robot buttons).
    public static GameObject Find(string path)
    {
        // For example, "DeviceListPanel/Refresh" starts at the first active DeviceListPanel. If
        // the rest of the path fails under one match of the first name, the next match is tried,
        // so a HostError comes only when no start works.
        string[] names = path.Split('/');
        var (first, n) = Nth(names[0]);
        foreach (var start in ActiveObjects().Where(g => g.name == first).Skip(n - 1))
        {
            Transform t = start.transform;
            for (int i = 1; i < names.Length && t != null; i++)
            {
                var (name, k) = Nth(names[i]);
                // Only active direct children are searched, and #k counts among the children of
                // that name.
                t = t.Cast<Transform>().Where(c => c.name == name && c.gameObject.activeSelf).Skip(k - 1).FirstOrDefault();
            }
            if (t != null)
                return t.gameObject;
        }
        throw new HostError("no such object: " + path);
    }

    /// An object a touch can reach: the event system misses one whose own or an ancestor's scale is zero.
    static GameObject Touchable(string path)
    {
        var go = Find(path);
        // Nearest walks from the object up to the root, so a zero x or y scale anywhere on that
        // chain rejects it.
        if (Nearest(go, g => g.transform.localScale.x == 0 || g.transform.localScale.y == 0) != null)
            throw new HostError(path + " is not on screen (scale 0)");
        return go;
    }

    static (string, int) Nth(string name)
    {
        // hash > 0 keeps a leading '#' in the name, and the suffix must be a positive integer. For
        // example, "OK#2" gives ("OK", 2), while "OK#0" and "#3" stay whole names with N = 1.
        int hash = name.LastIndexOf('#');
        if (hash > 0 && int.TryParse(name.Substring(hash + 1), out int n) && n > 0)
            return (name.Substring(0, hash), n);
        return (name, 1);
    }

    static Vector2 ScreenPos(GameObject go)
    {
        Vector3 p = Camera.main.WorldToScreenPoint(go.transform.position);
        // Rounding gives whole pixels, so show prints integer positions and a click lands on the
        // same point show printed.
        return new Vector2(Mathf.Round(p.x), Mathf.Round(p.y));
    }

    // ---- show ----

    static void Show(StringBuilder o)
    {
        // Only active roots with a RectTransform are printed, so objects built without one, such
        // as the Managers root, are left out of the screen.
        o.AppendLine("scene " + EngineHost.ActiveScene);
        foreach (var root in EngineHost.SceneRoots)
            if (root.activeInHierarchy && root.transform is RectTransform)
                ShowTree(root.transform, 0, o);
    }

    /// <summary>
    /// Writes one line per active object, indented two spaces per depth, with component notes in
    /// component order. A sprite is printed only when its name differs from the object's name, and
    /// a fill only below 1. Numbers use "0.##", so 0.333 prints as 0.33.
    /// </summary>
    static void ShowTree(Transform t, int depth, StringBuilder o)
    {
        var go = t.gameObject;
        o.Append(' ', depth * 2).Append(go.name);
        foreach (var c in go.GetComponents<Component>())
        {
            switch (c)
            {
                case Text x: o.Append(" \"").Append(x.text).Append('"'); break;
                case Image x:
                    string sprite = x.sprite == null ? "none" : x.sprite.name;
                    if (sprite != go.name) o.Append(" [").Append(sprite).Append(']');
                    if (x.fillAmount < 1) o.Append(" fill=").Append(x.fillAmount.ToString("0.##", CultureInfo.InvariantCulture));
                    break;
                case Button x:
                    if (!x.interactable) o.Append(" interactable=false");
                    if (!x.enabled) o.Append(" disabled");
                    break;
                case Slider x: o.Append(" value=").Append(x.value.ToString("0.##", CultureInfo.InvariantCulture)); break;
                case Scrollbar x: o.Append(" value=").Append(x.value.ToString("0.##", CultureInfo.InvariantCulture)); break;
                case Dropdown x: o.Append(" caption=\"").Append(x.captionText != null ? x.captionText.text : "").Append('"'); break;
                case BlockData _:
                    var p = ScreenPos(go);
                    o.Append(" at ").Append(p.x).Append(',').Append(p.y);
                    break;
            }
        }
        o.AppendLine();
        foreach (Transform c in t)
            if (c.gameObject.activeSelf)
                ShowTree(c, depth + 1, o);
    }

    // ---- pointer ----

    static bool Enabled(Component c) => !(c is Behaviour b) || b.enabled;

    /// The object itself or its nearest ancestor with an enabled handler of type T (as the event system looks).
    static GameObject Handler<T>(GameObject go)
    {
        // Returns null when neither the object nor any ancestor has such a handler enabled; Each
        // then ignores that null.
        return Nearest(go, g => g.GetComponents<T>().Any(h => Enabled(h as Component)));
    }

    static void Each<T>(GameObject target, Action<T> call)
    {
        if (target == null) return;
        foreach (var h in target.GetComponents<T>())
            if (Enabled(h as Component))
                Safe(() => call(h), h.GetType().Name + "." + typeof(T).Name.Substring(1).Replace("Handler", ""));
    }

    static PointerEventData Pointer(GameObject go, Vector2 pos)
    {
        // The event data is built without an event system. One instance is shared by all calls of
        // a gesture, so handlers see each position update.
        var ped = new PointerEventData(null);
        ped.position = pos;
        ped.pointerEnter = go;
        return ped;
    }

    static GameObject Nearest(GameObject go, Func<GameObject, bool> has)
    {
        // Starts at the object itself and climbs parents until has matches or the root is passed.
        for (Transform t = go.transform; t != null; t = t.parent)
            if (has(t.gameObject)) return t.gameObject;
        return null;
    }

    /// A click goes to the nearest object with an enabled Button or IPointerClickHandler; a Button
    /// that is not interactable takes the click and refuses it, its other handlers still hear it.
    static void Click(string path, StringBuilder o)
    {
        var go = Touchable(path);
        var ped = Pointer(go, ScreenPos(go));
        // The press and click targets are looked up separately, and the click fails only when
        // neither exists. A press handler with no click target still gets down and up, and then
        // the method returns.
        var down = Handler<IPointerDownHandler>(go);
        var clickTarget = Nearest(go, g => g.GetComponents<Component>().Any(c => Enabled(c) && (c is Button || c is IPointerClickHandler)));
        if (down == null && clickTarget == null)
            throw new HostError("nothing to click on " + path);
        // Order is down, then up, then click, as the event system delivers them; the up handler is
        // searched from the touched object on its own.
        Each<IPointerDownHandler>(down, h => h.OnPointerDown(ped));
        Each<IPointerUpHandler>(Handler<IPointerUpHandler>(go), h => h.OnPointerUp(ped));
        if (clickTarget == null)
            return;
        // Every enabled component of the click target is processed in order. A Button that is not
        // interactable adds a screen line, but the target's click handlers still run.
        foreach (var c in clickTarget.GetComponents<Component>())
        {
            if (!Enabled(c))
                continue;
            if (c is Button b)
            {
                if (b.interactable) Safe(b.onClick.Invoke, b.name + " Button.onClick");
                else o.AppendLine(b.name + " is not interactable");
            }
            else if (c is IPointerClickHandler h)
                Safe(() => h.OnPointerClick(ped), c.GetType().Name + ".OnPointerClick");
        }
    }

    /// <summary>
    /// The sequence is: down, one frame, begin drag, ten moves with a frame after each, end drag,
    /// up, one frame. For a drag from (100,100) to (200,300), the first move is at (110,120) and
    /// the last at exactly (200,300), so end and up report the target point. The drag handler is
    /// found once, before the moves begin.
    /// </summary>
    static void Drag(string path, float x, float y)
    {
        var go = Touchable(path);
        Vector2 from = ScreenPos(go), to = new Vector2(x, y);
        var ped = Pointer(go, from);
        Each<IPointerDownHandler>(Handler<IPointerDownHandler>(go), h => h.OnPointerDown(ped));
        EngineHost.Step();
        var dragger = Handler<IDragHandler>(go);
        Each<IBeginDragHandler>(Handler<IBeginDragHandler>(go), h => h.OnBeginDrag(ped));
        const int steps = 10;
        for (int i = 1; i <= steps; i++)
        {
            float f = i / (float)steps;
            ped.position = new Vector2(from.x + (to.x - from.x) * f, from.y + (to.y - from.y) * f);
            Each<IDragHandler>(dragger, h => h.OnDrag(ped));
            EngineHost.Step();
        }
        Each<IEndDragHandler>(Handler<IEndDragHandler>(go), h => h.OnEndDrag(ped));
        Each<IPointerUpHandler>(Handler<IPointerUpHandler>(go), h => h.OnPointerUp(ped));
        EngineHost.Step();
    }

    static void PressKey(string name)
    {
        // Parsing ignores case, so "escape" matches KeyCode.Escape. Two frames follow the press.
        if (!Enum.TryParse(name, true, out KeyCode key))
            throw new HostError("no such key: " + name);
        EngineHost.PressKey(key);
        EngineHost.Step();
        EngineHost.Step();
    }
}
