// Stand-in for Unity's player loop: the scene, the MonoBehaviour messages, coroutines and deferred destroys.
// The player (stubs/Player) feeds input and runs frames through its public members.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using UnityEngine.Networking;

namespace UnityEngine {
    public static class PlayerLoopHost {
        internal static readonly List<GameObject> roots = new List<GameObject>();
        internal static readonly List<Object> toDestroy = new List<Object>();
        internal static readonly List<Coroutine> routines = new List<Coroutine>();
        internal static readonly List<UnityWebRequest> requests = new List<UnityWebRequest>();
        internal static readonly List<Action> nextFrame = new List<Action>();
        internal static int frame;

        // Set by Application.Quit.
        public static bool Quit { get; internal set; }
        // The picture the device's gallery answers with.
        public static string GalleryPath { get; set; }

        public static void Init(string dataPath, int width, int height) {
            Application.data = dataPath;
            Screen.SetResolution(width, height, true, 60);
        }

        // Screen pixels with Unity's bottom-left origin.
        public static void SetMouse(float x, float y, bool pressed) {
            Input.mousePos = new Vector3(x, y, 0);
            Input.mouse = pressed;
        }
        public static void SetTouches(params Vector2[] positions) => Input.touchList = positions.Select(p => new Touch { position = p }).ToArray();
        public static void SetKey(KeyCode key, bool pressed) { if (pressed) Input.keys.Add(key); else Input.keys.Remove(key); }

        // Waits (real time) until the web requests sent so far have finished, or until the milliseconds have passed.
        public static void WaitForRequests(int milliseconds) => Task.WaitAll(requests.Select(r => r.task).ToArray(), milliseconds);

        // Builds the object trees of a JSON file (an array of trees, in the Resources.Load format) in the scene.
        public static GameObject[] LoadScene(string file) {
            var made = JArray.Parse(File.ReadAllText(file)).Select(j => Resources.Build((JObject)j)).ToArray();
            foreach (var g in made) Place(g);
            return made;
        }

        public static void RunFrame() {
            frame++;
            foreach (var r in requests.ToList()) if (r.Poll()) requests.Remove(r);
            var later = nextFrame.ToList();
            nextFrame.Clear();
            foreach (var a in later) a();
            var list = All().Where(g => g.activeInHierarchy).SelectMany(g => g.comps.OfType<MonoBehaviour>()).ToList();
            foreach (var mb in list) if (mb.on && !mb.started && !mb.destroyed) { mb.started = true; Call(mb, "Start"); }
            // Only Awake, OnEnable, Start, Update, OnDisable and OnDestroy are ever sent by this
            // loop; LateUpdate, FixedUpdate and Unity's other per-frame messages are never called.
            foreach (var mb in list) if (mb.on && mb.started && !mb.destroyed) Call(mb, "Update");
            foreach (var c in routines.ToList()) if (!c.done && Ready(c)) Step(c);
            routines.RemoveAll(c => c.done);
            DestroyPending();
            Input.mousePrev = Input.mouse;
            Input.keysPrev = new HashSet<KeyCode>(Input.keys);
        }

        internal static IEnumerable<GameObject> All() => roots.ToList().SelectMany(r => r.Tree());

        internal static void Place(GameObject root) {
            foreach (var g in root.Tree()) g.asset = false;
            if (root.tr.par == null && !roots.Contains(root)) roots.Add(root);
            Refresh(root);
        }

        // Sends Awake/OnEnable/OnDisable to the scripts whose object became active or inactive in the hierarchy.
        internal static void Refresh(GameObject g) {
            if (g.asset) return;
            foreach (var d in g.Tree().ToList()) {
                bool act = d.activeInHierarchy;
                foreach (var mb in d.comps.OfType<MonoBehaviour>().ToList()) {
                    if (act && !mb.on) Enable(mb);
                    else if (!act && mb.on) Disable(mb);
                }
            }
        }

        internal static void Enable(MonoBehaviour mb) {
            if (!mb.awoken) { mb.awoken = true; Call(mb, "Awake"); }
            if (mb.on || !mb.go.activeInHierarchy) return;
            mb.on = true;
            Call(mb, "OnEnable");
        }

        static void Disable(MonoBehaviour mb) {
            mb.on = false;
            Call(mb, "OnDisable");
            foreach (var c in mb.routines) c.done = true;
        }

        static void DestroyPending() {
            for (int i = 0; i < toDestroy.Count; i++) {
                var o = toDestroy[i];
                // A Transform queued for destruction is skipped silently, where Unity refuses to
                // destroy it and logs an error.
                if (o.destroyed || o is Transform) continue;
                if (o is GameObject g) {
                    var tree = g.Tree().ToList();
                    foreach (var d in tree) foreach (var mb in d.comps.OfType<MonoBehaviour>().ToList()) Retire(mb);
                    if (g.tr.par != null) g.tr.par.kids.Remove(g.tr); else roots.Remove(g);
                    foreach (var d in tree) { d.destroyed = true; foreach (var c in d.comps) c.destroyed = true; }
                }
                else if (o is Component c) {
                    if (c is MonoBehaviour mb) Retire(mb);
                    c.go.comps.Remove(c);
                    c.destroyed = true;
                }
                else o.destroyed = true;
            }
            toDestroy.Clear();
        }

        static void Retire(MonoBehaviour mb) {
            if (mb.on) Disable(mb);
            foreach (var c in mb.routines) c.done = true;
            if (mb.awoken) Call(mb, "OnDestroy");
        }

        static readonly Dictionary<(Type, string, int), MethodInfo> messages = new Dictionary<(Type, string, int), MethodInfo>();

        // A message method of that name and argument count on the most derived class first, private ones too.
        internal static MethodInfo Message(Type t, string name, int args) {
            if (messages.TryGetValue((t, name, args), out var m)) return m;
            for (var b = t; m == null && b != null && b != typeof(MonoBehaviour); b = b.BaseType)
                m = b.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(x => x.Name == name && x.GetParameters().Length == args);
            return messages[(t, name, args)] = m;
        }

        static void Call(MonoBehaviour mb, string name) {
            var m = Message(mb.GetType(), name, 0);
            if (m != null) Invoke(mb, m, null);
        }

        internal static void Invoke(MonoBehaviour mb, MethodInfo m, object[] args) {
            try {
                if (m.Invoke(mb, args) is IEnumerator e) mb.StartCoroutine(e);
            }
            catch (TargetInvocationException e) { Report(e.InnerException); }
        }

        // Printed like Unity's console; the frame goes on.
        internal static void Report(Exception e) => Console.WriteLine(e.GetType().Name + ": " + e.Message + "\n" + e.StackTrace);

        static bool Ready(Coroutine c) {
            if (c.owner.destroyed || !c.owner.on) { c.done = true; return false; }
            if (c.frame >= frame) return false;
            switch (c.wait) {
                case WaitForSeconds _: return Time.time >= c.resumeAt - 1e-4f;
                case AsyncOperation op: return op.isDone;
                case Coroutine other: return other.done;
                default: return true;
            }
        }

        // Runs a coroutine up to its next yield; a yielded IEnumerator runs nested.
        internal static void Step(Coroutine c) {
            while (!c.done) {
                if (c.stack.Count == 0) { c.done = true; break; }
                var top = c.stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { Report(e); c.done = true; break; }
                if (!more) { c.stack.Pop(); continue; }
                if (top.Current is IEnumerator inner) { c.stack.Push(inner); continue; }
                c.wait = top.Current;
                c.frame = frame;
                if (c.wait is WaitForSeconds w) c.resumeAt = Time.time + w.seconds;
                break;
            }
        }
    }
}
