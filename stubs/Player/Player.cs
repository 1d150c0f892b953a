// The player, standing in for Unity's player executable:
//   dotnet Player.dll [--size WxH] [--data DIR] [SCRIPT]
// It builds the start objects from Scene.json, adds TurnOn to the object "Main", then runs the commands of SCRIPT
// or standard input (tap, drag, hold, pinch, back, type, gallery, page, wait, dump, quit), two frames after each.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;

static class Player {
    static TMP_InputField focused;

    static int Main(string[] args) {
        // As Unity's runtime does: an assembly asked for by name is the one already loaded (a page asks for Main).
        AppDomain.CurrentDomain.AssemblyResolve += (s, e) => {
            var name = new AssemblyName(e.Name).Name;
            return AppDomain.CurrentDomain.GetAssemblies().FirstOrDefault(a => a.GetName().Name == name);
        };
        int width = 720, height = 1280;
        string data = Path.Combine(AppContext.BaseDirectory, "..", "Data"), script = null;
        for (int i = 0; i < args.Length; i++) {
            if (args[i] == "--size") { var wh = args[++i].Split('x'); width = int.Parse(wh[0]); height = int.Parse(wh[1]); }
            else if (args[i] == "--data") data = args[++i];
            else script = args[i];
        }
        PlayerLoopHost.Init(Path.GetFullPath(data).Replace('\\', '/').TrimEnd('/'), width, height);
        // Loaded now so that the prefab loader finds the text component types by name.
        _ = typeof(TMP_Text).Assembly;
        PlayerLoopHost.LoadScene(Path.Combine(AppContext.BaseDirectory, "Scene.json"));
        Roots().First(g => g.name == "Main").AddComponent<TurnOn>();

        var input = script == null ? Console.In : new StreamReader(script);
        string line;
        while (!PlayerLoopHost.Quit && (line = input.ReadLine()) != null) {
            line = line.Trim();
            if (line.Length == 0 || line.StartsWith("#")) continue;
            if (line == "quit") break;
            try { Command(line); }
            catch (Exception e) { Console.WriteLine("bad command: " + line + " (" + e.Message + ")"); }
            Frames(2);
        }
        return 0;
    }

    static GameObject[] Roots() => SceneManager.GetActiveScene().GetRootGameObjects();

    static void Frames(int count) {
        for (int i = 0; i < count && !PlayerLoopHost.Quit; i++) PlayerLoopHost.RunFrame();
    }

    static float F(string s) => float.Parse(s, CultureInfo.InvariantCulture);

    // Screen points of the commands have a top-left origin; Unity's input a bottom-left one.
    static void Mouse(float x, float y, bool pressed) => PlayerLoopHost.SetMouse(x, Screen.height - y, pressed);

    static void Command(string line) {
        var parts = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        var rest = line.Substring(parts[0].Length).Trim();
        switch (parts[0]) {
            case "tap":
                float x, y;
                if (parts.Length == 3 && float.TryParse(parts[1], NumberStyles.Float, CultureInfo.InvariantCulture, out x)) y = F(parts[2]);
                else {
                    var r = ScreenRect(FindPath(rest) ?? throw new Exception("no object " + rest));
                    x = r.x + r.width / 2; y = r.y + r.height / 2;
                }
                Focus(x, y);
                Mouse(x, y, true); Frames(1);
                Mouse(x, y, false); Frames(1);
                break;
            case "drag": {
                float x1 = F(parts[1]), y1 = F(parts[2]), x2 = F(parts[3]), y2 = F(parts[4]);
                Mouse(x1, y1, true); Frames(1);
                for (int i = 1; i <= 10; i++) { Mouse(x1 + (x2 - x1) * i / 10, y1 + (y2 - y1) * i / 10, true); Frames(1); }
                Mouse(x2, y2, false); Frames(1);
                break;
            }
            case "hold":
                Mouse(F(parts[1]), F(parts[2]), true); Frames(60);
                Mouse(F(parts[1]), F(parts[2]), false); Frames(1);
                break;
            case "pinch": {
                float cx = F(parts[1]), cy = Screen.height - F(parts[2]), from = F(parts[3]), to = F(parts[4]);
                for (int i = 0; i <= 10; i++) {
                    float half = (from + (to - from) * i / 10) / 2;
                    PlayerLoopHost.SetTouches(new Vector2(cx - half, cy), new Vector2(cx + half, cy));
                    Frames(1);
                }
                PlayerLoopHost.SetTouches(); Frames(1);
                break;
            }
            case "back":
                PlayerLoopHost.SetKey(KeyCode.Escape, true); Frames(1);
                PlayerLoopHost.SetKey(KeyCode.Escape, false);
                break;
            case "type":
                if (focused == null) throw new Exception("no input field focused");
                foreach (var c in rest) {
                    focused.text += c;
                    focused.onValueChanged.Invoke(focused.text);
                }
                break;
            case "gallery":
                PlayerLoopHost.GalleryPath = rest;
                break;
            case "page":
                // Opens a root page as the app's code does, for one that only the phone's path reaches (Permission).
                AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType("Main.Managers.AppcheManager.PagesManager")).First(t => t != null)
                    .GetMethod("showRootPage", new[] { typeof(string) }).Invoke(null, new object[] { rest });
                break;
            case "wait":
                // Before each frame, the requests in flight (also those an earlier answer started) may finish,
                // within those seconds of real time in all.
                int frames = Math.Max(1, (int)Math.Round(F(parts[1]) * 60));
                var end = DateTime.UtcNow.AddSeconds(F(parts[1]));
                for (int i = 0; i < frames && !PlayerLoopHost.Quit; i++) {
                    PlayerLoopHost.WaitForRequests((int)Math.Max(0, (end - DateTime.UtcNow).TotalMilliseconds));
                    Frames(1);
                }
                break;
            case "dump":
                Console.WriteLine("== dump");
                foreach (var g in Roots()) Dump(g, g.name);
                break;
            default: throw new Exception("unknown command");
        }
    }

    static GameObject FindPath(string path) {
        var names = path.Split('/', 2);
        var root = Roots().FirstOrDefault(g => g.name == names[0]);
        return names.Length == 1 || root == null ? root : root.transform.Find(names[1])?.gameObject;
    }

    // The screen rect (top-left origin) of an object with a RectTransform, else its position as an empty rect.
    static Rect ScreenRect(GameObject g) {
        var cam = Camera.main;
        var points = new Vector3[4];
        if (g.transform is RectTransform rt) rt.GetWorldCorners(points);
        else points = Enumerable.Repeat(g.transform.position, 4).ToArray();
        var screen = points.Select(p => cam.WorldToScreenPoint(p)).ToList();
        float x0 = screen.Min(p => p.x), x1 = screen.Max(p => p.x), y0 = screen.Min(p => p.y), y1 = screen.Max(p => p.y);
        return new Rect(x0, Screen.height - y1, x1 - x0, y1 - y0);
    }

    static bool Holds(Rect r, float x, float y) => x >= r.xMin && x <= r.xMax && y >= r.yMin && y <= r.yMax;

    // The front-most input field whose rect holds the tapped point, if any.
    static void Focus(float x, float y) {
        if (Camera.main == null) return;
        focused = Roots().SelectMany(All).Where(g => g.activeInHierarchy && g.transform is RectTransform)
            .Select(g => g.GetComponent<TMP_InputField>()).Where(f => f != null && Holds(ScreenRect(f.gameObject), x, y))
            .OrderBy(f => f.transform.position.z).FirstOrDefault();
    }

    static IEnumerable<GameObject> All(GameObject g) {
        yield return g;
        for (int i = 0; i < g.transform.childCount; i++)
            foreach (var d in All(g.transform.GetChild(i).gameObject)) yield return d;
    }

    static string Quote(string s) => "\"" + s.Replace("\\", "\\\\").Replace("\"", "\\\"").Replace("\n", "\\n") + "\"";

    static void Dump(GameObject g, string path) {
        if (!g.activeInHierarchy) return;
        var line = path;
        if (g.transform is RectTransform && Camera.main != null) {
            var r = ScreenRect(g);
            line += FormattableString.Invariant($" [{Mathf.RoundToInt(r.x)},{Mathf.RoundToInt(r.y)},{Mathf.RoundToInt(r.width)},{Mathf.RoundToInt(r.height)}]");
        }
        var text = g.GetComponent<TMP_Text>();
        if (text != null) line += " text=" + Quote(text.text);
        var sprite = g.GetComponent<SpriteRenderer>();
        if (sprite != null && sprite.sprite != null) line += " sprite=" + Mathf.RoundToInt(sprite.size.x) + "x" + Mathf.RoundToInt(sprite.size.y);
        var field = g.GetComponent<TMP_InputField>();
        if (field != null) line += " input=" + Quote(field.text);
        Console.WriteLine(line);
        for (int i = 0; i < g.transform.childCount; i++) {
            var child = g.transform.GetChild(i).gameObject;
            Dump(child, path + "/" + child.name);
        }
    }
}
