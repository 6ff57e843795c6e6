/*
 * Runs a Unity UI from typed text lines. Setup points the app's data paths at a folder and creates
 * the RoboPhone robot. It registers the robot as the Java current activity and registers four
 * named scene builders. Each builder is wrapped so that, after it builds, every NewFirmwareUpdate
 * and NewTestScenario gets the robot's upload address. Run captures console output for a batch of
 * lines and sends each line through Line, printing any error and going on with the next. Taps,
 * presses and drags are turned into EventSystem pointer events, with engine frames stepped in
 * between. Each frame advances the engine first and the robot second.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

// The host: sets the engine stand-in up, and runs the example's typed lines.
public static class ExampleHost
{
    /// <summary>
    /// Created once in Setup. Frame ticks it after each engine frame, and the wifi, robot and
    /// outputs lines set or read it.
    /// </summary>
    public static RoboPhone Robot;
    /// <summary>
    /// Address returned by the robot's upload listener. Scene copies it into firmware components
    /// after every build.
    /// </summary>
    public static string UploadUrl;
    /// <summary>
    /// Guards Setup, which Run calls before every batch, so later calls keep the first robot, data
    /// folder and registrations.
    /// </summary>
    static bool ready;
    /// <summary>
    /// Invariant culture, so numbers such as 0.5 parse and print the same under any system locale.
    /// </summary>
    static readonly CultureInfo Inv = CultureInfo.InvariantCulture;

    /// <summary>
    /// With no path given, a new uniquely named folder under the temp directory is used, so the run
    /// starts with empty persistent data. Program passes a fixed folder instead.
    /// </summary>
    public static void Setup(string dataPath = null)
    {
        if (ready)
            return;
        ready = true;
        dataPath = dataPath ?? Path.Combine(Path.GetTempPath(), "example-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dataPath);
        Application.persistentDataPath = dataPath;
        // Streaming assets are read from a StreamingAssets folder next to the running binary.
        Application.streamingAssetsPath = Path.Combine(AppContext.BaseDirectory, "StreamingAssets");
        Robot = new RoboPhone();
        // The robot object is registered under the UnityPlayer class's static currentActivity
        // field name, so code that asks Java interop for the current activity is handed this
        // robot.
        EngineHost.RegisterJavaStatic("com.unity3d.player.UnityPlayer", "currentActivity", Robot);
        // The listener's address is stored once here; each scene build copies it from this field.
        UploadUrl = Robot.StartUploadListener();
        // These names are what a load line can use; a load line with a number uses the build index
        // form instead.
        EngineHost.RegisterScene("splash", Scene(SplashScene.Build));
        EngineHost.RegisterScene("my_robot", Scene(MyRobotScene.Build));
        EngineHost.RegisterScene("test", Scene(EditorScene.Build));
        EngineHost.RegisterScene("connection", Scene(ConnectionScene.Build));
    }

    // After a scene is built, its firmware upload address points at the robot's listener.
    static Action Scene(Action build)
    {
        // The wrapper builds first and then walks every object, inactive ones included, so
        // firmware components on dialogs that start hidden also get the address.
        return () =>
        {
            build();
            foreach (var t in All())
            {
                foreach (var c in t.GetComponents<NewFirmwareUpdate>())
                    c.firmwareAddress = UploadUrl;
                foreach (var c in t.GetComponents<NewTestScenario>())
                    c.firmwareAddress = UploadUrl;
            }
        };
    }

    /// <summary>
    /// Advances the engine one frame, then lets the robot take one step. Every multi-frame line
    /// (load, frames, tap, press, drag) goes through here.
    /// </summary>
    public static void Frame()
    {
        EngineHost.RunFrame();
        Robot.Tick();
    }

    /// <summary>
    /// Console output is sent to a buffer for the whole batch and returned as one string. The
    /// previous writer is restored in the finally block.
    /// </summary>
    public static string Run(params string[] lines)
    {
        Setup();
        var old = Console.Out;
        var sw = new StringWriter();
        Console.SetOut(sw);
        try
        {
            foreach (var line in lines)
            {
                try
                {
                    Line(line.Trim());
                }
                catch (Exception e)
                {
                    // Methods run through reflection (call and static lines) wrap their
                    // exceptions, so the inner message is printed instead of the wrapper's.
                    if (e is TargetInvocationException && e.InnerException != null)
                        e = e.InnerException;
                    Console.WriteLine("error: " + e.Message);
                }
            }
        }
        finally
        {
            Console.SetOut(old);
        }
        return sw.ToString();
    }

    static void Line(string line)
    {
        // Blank lines and lines starting with # do nothing.
        if (line.Length == 0 || line.StartsWith("#"))
            return;
        // Words are split on spaces with empty entries dropped. rest is everything after the first
        // space, inner spacing kept: for "type Name  a b", w is [type, Name, a, b] and rest is
        // "Name  a b".
        var w = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        var rest = w.Length > 1 ? line.Substring(line.IndexOf(' ') + 1).Trim() : "";
        // A line with too few words throws on the array index, and Run prints that as an error.
        switch (w[0])
        {
            case "load":
                int index;
                // A number loads by build index and anything else loads by name. One frame
                // follows, so the new scene gets a frame before the next line runs.
                if (int.TryParse(w[1], out index))
                    SceneManager.LoadScene(index);
                else
                    SceneManager.LoadScene(w[1]);
                Frame();
                break;
            case "frames":
                // "frames N" runs N frames; zero or a negative count runs none.
                for (int i = int.Parse(w[1]); i > 0; i--)
                    Frame();
                break;
            case "wait":
                // Sleeps the thread for the given milliseconds and runs no frames.
                System.Threading.Thread.Sleep(int.Parse(w[1]));
                break;
            case "tap":
                // A tap holds the pointer down for one frame. A press holds it for 30 frames
                // unless a count is given as the third word.
                Press(Get(w[1]), 1);
                break;
            case "press":
                Press(Get(w[1]), w.Length > 2 ? int.Parse(w[2]) : 30);
                break;
            case "drag":
                var go = Get(w[1]);
                // "drag A to B" ends at B's centre, "drag A by dx dy" moves that far from A's
                // centre, and "drag A x y" goes to a screen point. In every form, a last word of
                // hold keeps the finger down.
                bool hold = w[w.Length - 1] == "hold";
                if (w[2] == "to")
                    Drag(go, Center(Get(w[3])), hold);
                else if (w[2] == "by")
                    Drag(go, Center(go) + new Vector2(F(w[3]), F(w[4])), hold);
                else
                    Drag(go, new Vector2(F(w[2]), F(w[3])), hold);
                break;
            case "release":
                // Ends the held drag with pointer up and hover exits, then clears it.
                Up(held.Key, held.Value);
                Hover(held.Value, null);
                held = default;
                break;
            case "call":
                // The component is matched by its type's short name. All words after the method
                // name are joined into one string, so a call line passes at most one argument.
                var c = Get(w[1]).GetComponents<Component>().FirstOrDefault(x => x.GetType().Name == w[2]);
                if (c == null)
                    throw new Exception(w[1] + " has no " + w[2]);
                Call(c, c.GetType(), w[3], w.Length > 4 ? new[] { string.Join(" ", w.Skip(4)) } : new string[0]);
                break;
            case "static":
                // The type is looked up by full name in the assembly that holds RoboInterface, and
                // an unknown name throws. Each later word becomes one argument.
                Call(null, typeof(RoboInterface).Assembly.GetType(w[1], true), w[2], w.Skip(3).ToArray());
                break;
            case "type":
                var field = Get(w[1]).GetComponent<InputField>();
                // The text is rest minus the object path, so inner spaces survive. onEndEdit is
                // raised as if the user had finished editing; "type Name" alone sets empty text.
                field.text = w.Length > 2 ? rest.Substring(w[1].Length).Trim() : "";
                field.onEndEdit.Invoke(field.text);
                break;
            case "focus":
                EngineHost.SendFocus(bool.Parse(w[1]));
                break;
            case "tilt":
                Input.acceleration = new Vector3(F(w[1]), F(w[2]), F(w[3]));
                break;
            case "sensors":
                SystemInfo.supportsGyroscope = bool.Parse(w[1]);
                SystemInfo.supportsAccelerometer = bool.Parse(w[2]);
                break;
            case "gyro":
                Input.gyro.attitude = new Quaternion(F(w[1]), F(w[2]), F(w[3]), F(w[4]));
                break;
            case "touches":
                // Sets one touch per x y pair. An odd trailing number is ignored, and "touches"
                // with no numbers clears every touch.
                Input.SetTouches(Enumerable.Range(0, (w.Length - 1) / 2).Select(i => new Touch { position = new Vector2(F(w[1 + 2 * i]), F(w[2 + 2 * i])) }).ToArray());
                break;
            case "wifi":
                // The remaining words go to the robot's phonewifi setting.
                Robot.Set("phonewifi", w.Skip(1).ToArray());
                break;
            case "screen":
                Screen.width = int.Parse(w[1]);
                Screen.height = int.Parse(w[2]);
                // dpi changes only when a third number is given.
                if (w.Length > 3)
                    Screen.dpi = F(w[3]);
                break;
            case "robot":
                Robot.Set(w[1], w.Skip(2).ToArray());
                break;
            case "outputs":
                Console.Write(Robot.Outputs());
                break;
            case "print":
                Print(Get(w[1]).transform, 0);
                break;
            default:
                Console.WriteLine("unknown line: " + line);
                break;
        }
    }

    static float F(string s)
    {
        return float.Parse(s, Inv);
    }

    // Every object under the active roots, inactive children included, in hierarchy order.
    static IEnumerable<Transform> All()
    {
        // Roots are pushed in reverse and children last-first, so pops come out depth-first. For a
        // root R with children A and B, the order is R, then A and its subtree, then B.
        var roots = UnityEngine.Object.FindObjectsOfType<Transform>().Where(t => t.parent == null);
        var stack = new Stack<Transform>(roots.Reverse());
        while (stack.Count > 0)
        {
            var t = stack.Pop();
            yield return t;
            for (int i = t.childCount - 1; i >= 0; i--)
                stack.Push(t.GetChild(i));
        }
    }

    // "Name", "A/B/C" or either with "#n" for the n-th match (from 1); active matches first.
    public static GameObject Find(string path)
    {
        int nth = 1;
        // The split is at the last #, and only when it is past position 0. "Button#2" therefore
        // searches for "Button" and returns the second match, while a name starting with # is
        // taken whole.
        int hash = path.LastIndexOf('#');
        if (hash > 0)
        {
            nth = int.Parse(path.Substring(hash + 1));
            path = path.Substring(0, hash);
        }
        // Only the first segment is compared during the walk; the rest is resolved with
        // Transform.Find under each match. "Menu/Content" finds a Content under every object named
        // Menu.
        var seg = path.Split(new[] { '/' }, 2);
        var found = new List<GameObject>();
        foreach (var t in All())
        {
            if (t.name != seg[0])
                continue;
            var r = seg.Length > 1 ? t.Find(seg[1]) : t;
            if (r != null)
                found.Add(r.gameObject);
        }
        // Active matches are listed before inactive ones, so #1 prefers a visible object over a
        // hidden one with the same name. Too few matches give null.
        var list = found.Where(g => g.activeInHierarchy).Concat(found.Where(g => !g.activeInHierarchy)).ToList();
        return list.Count >= nth ? list[nth - 1] : null;
    }

    static GameObject Get(string path)
    {
        var go = Find(path);
        if (go == null)
            throw new Exception("no object " + path);
        return go;
    }

    static Vector2 Center(GameObject go)
    {
        var rt = go.transform as RectTransform;
        // A RectTransform's rect centre is taken into world space, and Hit uses it as a screen
        // point through the null-camera check. Other objects use their position.
        return rt != null ? (Vector2)rt.TransformPoint(rt.rect.center) : (Vector2)go.transform.position;
    }

    // The topmost active graphic that takes raycasts at a screen point.
    static GameObject Hit(Vector2 p)
    {
        // Every graphic is tested in walk order and the last match wins, so a later sibling or a
        // deeper child, which draws on top, is the one returned.
        GameObject hit = null;
        foreach (var t in All())
        {
            var g = t.GetComponent<Graphic>();
            if (g == null || !g.enabled || !t.gameObject.activeInHierarchy)
                continue;
            // A CanvasGroup anywhere above it with blocksRaycasts off keeps the graphic out of
            // hits.
            if (t.GetComponentsInParent<CanvasGroup>().Any(c => !c.blocksRaycasts))
                continue;
            if (RectTransformUtility.RectangleContainsScreenPoint((RectTransform)t, p, null))
                hit = t.gameObject;
        }
        return hit;
    }

    /// <summary>
    /// One simulated finger: its event data, the object that took the press, its drag handler, and
    /// the objects it currently hovers.
    /// </summary>
    class Pointer
    {
        public PointerEventData e;
        public GameObject press, drag;
        public List<GameObject> hover = new List<GameObject>();
    }

    static Pointer Down(GameObject go, Vector2 p)
    {
        var e = new PointerEventData(EventSystem.current);
        e.position = e.pressPosition = p;
        // Both raycast fields name the pressed object directly rather than the result of a real
        // raycast.
        e.pointerCurrentRaycast = e.pointerPressRaycast = new RaycastResult { gameObject = go, screenPosition = p };
        var ptr = new Pointer { e = e };
        // The press goes to the first pointer-down handler up the hierarchy, or to the nearest
        // click handler when there is none.
        ptr.press = ExecuteEvents.ExecuteHierarchy(go, e, ExecuteEvents.pointerDownHandler) ?? ExecuteEvents.GetEventHandler<IPointerClickHandler>(go);
        // The drag handler is found and primed with initializePotentialDrag at press time, so Drag
        // can start dragging without another lookup.
        ptr.drag = ExecuteEvents.GetEventHandler<IDragHandler>(go);
        if (ptr.drag != null)
            ExecuteEvents.Execute(ptr.drag, e, ExecuteEvents.initializePotentialDrag);
        return ptr;
    }

    static void Up(GameObject go, Pointer ptr)
    {
        var e = ptr.e;
        ExecuteEvents.Execute(ptr.press, e, ExecuteEvents.pointerUpHandler);
        // A click follows only when no drag began and the pressed object is still the click
        // handler of go.
        if (!e.dragging && ptr.press != null && ptr.press == ExecuteEvents.GetEventHandler<IPointerClickHandler>(go))
            ExecuteEvents.Execute(ptr.press, e, ExecuteEvents.pointerClickHandler);
        if (e.dragging)
            ExecuteEvents.Execute(ptr.drag, e, ExecuteEvents.endDragHandler);
        e.dragging = false;
    }

    static void Press(GameObject go, int frames)
    {
        // The object's centre is pressed, the given number of frames run while it is down, and
        // then it is released on the same object.
        var ptr = Down(go, Center(go));
        for (int i = 0; i < frames; i++)
            Frame();
        Up(go, ptr);
    }

    // The finger a held drag leaves on the screen, until a release line.
    static KeyValuePair<GameObject, Pointer> held;

    // Press, ten drag steps a frame apart towards the point, release unless held.
    static void Drag(GameObject go, Vector2 to, bool hold)
    {
        // One frame runs after the press before any move. Then each of ten steps moves a tenth of
        // the way: from (0,0) to (100,50), step 1 lands at (10,5) with delta (10,5).
        var from = Center(go);
        var ptr = Down(go, from);
        var e = ptr.e;
        Frame();
        const int steps = 10;
        for (int i = 1; i <= steps; i++)
        {
            var p = Vector2.Lerp(from, to, (float)i / steps);
            e.delta = p - e.position;
            e.position = p;
            // The hover target is recomputed by a hit test at each point, so objects along the
            // path get enter and exit events.
            var over = Hit(p);
            e.pointerCurrentRaycast = new RaycastResult { gameObject = over, screenPosition = p };
            Hover(ptr, over);
            // Begin-drag is sent once, on the first step, before that step's drag event.
            if (!e.dragging)
            {
                e.dragging = true;
                ExecuteEvents.Execute(ptr.drag, e, ExecuteEvents.beginDragHandler);
            }
            ExecuteEvents.Execute(ptr.drag, e, ExecuteEvents.dragHandler);
            Frame();
        }
        // A held drag skips Up and keeps its hover list for a later release line. A second held
        // drag replaces the stored one.
        if (hold)
        {
            held = new KeyValuePair<GameObject, Pointer>(go, ptr);
            return;
        }
        Up(go, ptr);
        Hover(ptr, null);
    }

    // Exit for objects the pointer left, enter for those it is now over (the hit and its parents).
    static void Hover(Pointer ptr, GameObject over)
    {
        var now = new List<GameObject>();
        // now holds the hit object and every ancestor up to its root. A null hit leaves it empty,
        // so every hovered object gets an exit.
        for (var t = over == null ? null : over.transform; t != null; t = t.parent)
            now.Add(t.gameObject);
        // Exits are sent before enters, and each difference is copied to a list before its events
        // are sent.
        foreach (var g in ptr.hover.Except(now).ToList())
            ExecuteEvents.Execute(g, ptr.e, ExecuteEvents.pointerExitHandler);
        foreach (var g in now.Except(ptr.hover).ToList())
            ExecuteEvents.Execute(g, ptr.e, ExecuteEvents.pointerEnterHandler);
        ptr.hover = now;
    }

    // Trailing optional parameters take their defaults.
    // Arguments are converted to the parameters' types; a byte array is written in hex.
    static void Call(object target, Type type, string method, string[] arg)
    {
        int n = arg.Length;
        // The first method with that name whose parameters fit is used: at least n parameters, of
        // which at most n are required. Without a target only static methods are searched; with
        // one, only instance methods. No match throws.
        var m = type.GetMethods(BindingFlags.Public | BindingFlags.NonPublic | (target == null ? BindingFlags.Static : BindingFlags.Instance))
            .First(x => x.Name == method && x.GetParameters().Length >= n && x.GetParameters().Count(p => !p.IsOptional) <= n);
        var ps = m.GetParameters();
        // Every slot starts at its declared default, so optional parameters that are not supplied
        // keep their defaults; the first n slots are then converted.
        var args = ps.Select(p => p.DefaultValue).ToArray();
        for (int i = 0; i < n; i++)
            args[i] = ps[i].ParameterType == typeof(byte[]) ? Convert.FromHexString(arg[i]) : ps[i].ParameterType.IsEnum ? Enum.Parse(ps[i].ParameterType, arg[i]) : Convert.ChangeType(arg[i], ps[i].ParameterType, Inv);
        var r = m.Invoke(target, args);
        // Non-void results are printed after "=> ".
        if (m.ReturnType != typeof(void))
            Console.WriteLine("=> " + r);
    }

    static string Hex(Color c)
    {
        // Each channel is scaled to 0–255, rounded and clamped, then written as two hex digits in
        // RGBA order. A channel of 0.2 gives 51, printed as 33.
        Func<float, int> b = v => Mathf.Clamp(Mathf.RoundToInt(v * 255), 0, 255);
        return "#" + b(c.r).ToString("X2") + b(c.g).ToString("X2") + b(c.b).ToString("X2") + b(c.a).ToString("X2");
    }

    static void Print(Transform t, int depth)
    {
        // One line per object, indented two spaces per depth level, followed by its children
        // recursively in order, inactive ones included.
        var s = new StringBuilder(new string(' ', depth * 2) + t.name);
        if (!t.gameObject.activeSelf)
            s.Append(" (inactive)");
        var rt = t as RectTransform;
        if (rt != null && rt.anchoredPosition != Vector2.zero)
            s.Append(" at=" + (rt.anchoredPosition.x + 0f).ToString("0.#", Inv) + "," + (rt.anchoredPosition.y + 0f).ToString("0.#", Inv));
        foreach (var c in t.GetComponents<Component>())
        {
            if (c is Text)
                s.Append(" text=\"" + ((Text)c).text.Replace("\n", "\\n") + "\"");
            if (c is Image)
                s.Append(" fill=" + ((Image)c).fillAmount.ToString("0.00", Inv));
            if (c is Image && ((Image)c).sprite != null && !string.IsNullOrEmpty(((Image)c).sprite.name))
                s.Append(" sprite=" + ((Image)c).sprite.name);
            if (c is Graphic)
                s.Append(" color=" + Hex(((Graphic)c).color));
            if (c is Slider)
                s.Append(" value=" + ((Slider)c).value.ToString("0.##", Inv));
            if (c is Toggle)
                s.Append(" isOn=" + ((Toggle)c).isOn);
            if (c is InputField)
                s.Append(" input=\"" + ((InputField)c).text + "\"");
            if (c is Selectable)
                s.Append(" interactable=" + ((Selectable)c).interactable);
            if (c is LayoutElement)
                s.Append(" height=" + ((LayoutElement)c).preferredHeight.ToString("0.#", Inv));
            if (c is Renderer)
                s.Append(" materials=" + string.Join(",", ((Renderer)c).materials.Select(m => Hex(m.GetColor("_Color")))));
        }
        Console.WriteLine(s);
        foreach (Transform child in t)
            Print(child, depth + 1);
    }
}
