// Stand-in for Unity's object model: Object, GameObject, Component, Transform, RectTransform, MonoBehaviour,
// coroutines and the scene (SceneManager). The frame loop that drives them is PlayerLoopHost.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine {
    public class Object {
        internal string nm = "";
        internal bool destroyed;

        public string name {
            get => this is Component c ? c.gameObject.nm : nm;
            set { if (this is Component c) c.gameObject.nm = value; else nm = value; }
        }

        // A destroyed object compares equal to null, as in Unity.
        public static bool operator ==(Object a, Object b) {
            bool an = a is null || a.destroyed, bn = b is null || b.destroyed;
            return an || bn ? an && bn : ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) => !(a == b);
        public override bool Equals(object o) => ReferenceEquals(this, o);
        public override int GetHashCode() => base.GetHashCode();

        // Deferred to the end of the frame.
        public static void Destroy(Object obj) {
            if (obj != null && !PlayerLoopHost.toDestroy.Contains(obj)) PlayerLoopHost.toDestroy.Add(obj);
        }

        // Copies the object (or the object of a component) with its children and components; references
        // inside the copied tree point to the copies. The copy is placed in the scene at the root.
        public static T Instantiate<T>(T original) where T : Object {
            var src = original is Component oc ? oc.gameObject : original as GameObject;
            if (src == null) return (T)original.MemberwiseClone();
            var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            foreach (var g in src.Tree()) {
                map[g] = (Object)g.MemberwiseClone();
                foreach (var c in g.comps) map[c] = (Object)c.MemberwiseClone();
            }
            foreach (var copy in map.Values) Remap(copy, map);
            var root = (GameObject)map[src];
            root.nm += "(Clone)";
            root.tr.par = null;
            foreach (var mb in map.Values.OfType<MonoBehaviour>()) { mb.awoken = mb.on = mb.started = false; mb.routines = new List<Coroutine>(); }
            PlayerLoopHost.Place(root);
            return (T)map[original];
        }

        static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();

        /// <summary>
        /// Only fields holding an Object, an array or a List&lt;&gt; are remapped or copied anew;
        /// any other reference, such as a dictionary or a plain class instance, stays shared
        /// between original and copy, and private fields are copied as they are, whereas Unity
        /// clones through serialization, so the copy's non-serialized fields start at their
        /// defaults.
        /// </summary>
        static void Remap(object copy, Dictionary<Object, Object> map) {
            var t = copy.GetType();
            if (!fieldCache.TryGetValue(t, out var fields)) {
                var list = new List<FieldInfo>();
                for (var b = t; b != null && b != typeof(object); b = b.BaseType)
                    list.AddRange(b.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly));
                fieldCache[t] = fields = list.ToArray();
            }
            object Map(object v) => v is Object o && map.TryGetValue(o, out var n) ? n : v;
            foreach (var f in fields) {
                var v = f.GetValue(copy);
                if (v is Object) f.SetValue(copy, Map(v));
                else if (v is Array a) {
                    var na = (Array)a.Clone();
                    if (!a.GetType().GetElementType().IsValueType)
                        for (int i = 0; i < na.Length; i++) na.SetValue(Map(na.GetValue(i)), i);
                    f.SetValue(copy, na);
                }
                else if (v is IList l && v.GetType().IsGenericType && v.GetType().GetGenericTypeDefinition() == typeof(List<>)) {
                    var nl = (IList)Activator.CreateInstance(v.GetType());
                    foreach (var item in l) nl.Add(Map(item));
                    f.SetValue(copy, nl);
                }
            }
        }
    }

    public sealed class GameObject : Object {
        internal List<Component> comps = new List<Component>();
        internal Transform tr;
        internal bool self = true, asset;
        public string tag = "Untagged";
        public int layer;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, false) { PlayerLoopHost.roots.Add(this); }
        internal GameObject(string name, bool asset) {
            nm = name;
            this.asset = asset;
            tr = new Transform { go = this };
            comps.Add(tr);
        }

        public Transform transform => tr;
        public GameObject gameObject => this;
        public bool activeInHierarchy => self && (tr.par == null || tr.par.go.activeInHierarchy);
        public bool active => activeInHierarchy;

        public void SetActive(bool value) {
            if (self == value) return;
            self = value;
            PlayerLoopHost.Refresh(this);
        }

        internal IEnumerable<GameObject> Tree() {
            yield return this;
            foreach (var k in tr.kids.ToList())
                foreach (var g in k.go.Tree()) yield return g;
        }

        public T GetComponent<T>() {
            foreach (var c in comps) if (c is T t) return t;
            return default;
        }
        public Component GetComponent(Type type) => comps.FirstOrDefault(type.IsInstanceOfType);
        public T[] GetComponents<T>() => comps.OfType<T>().ToArray();
        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        // Adding a RectTransform replaces the Transform, keeping its place in the tree and its local values.
        public Component AddComponent(Type type) {
            if (type == typeof(RectTransform)) {
                if (tr is RectTransform rt0) return rt0;
                var old = tr;
                var rt = new RectTransform { go = this, par = old.par, kids = old.kids, lr = old.lr, ls = old.ls };
                if (old.par != null) old.par.kids[old.par.kids.IndexOf(old)] = rt;
                foreach (var k in rt.kids) k.par = rt;
                comps[comps.IndexOf(old)] = rt;
                tr = rt;
                old.destroyed = true;
                rt.localPosition = old.lp;
                return rt;
            }
            var c = (Component)Activator.CreateInstance(type, true);
            c.go = this;
            comps.Add(c);
            if (c is MonoBehaviour mb && !asset && activeInHierarchy) PlayerLoopHost.Enable(mb);
            return c;
        }

        // Calls the method of that name (with the argument, or without one) on every MonoBehaviour here.
        public void SendMessage(string methodName, object value) {
            bool found = false;
            foreach (var mb in comps.OfType<MonoBehaviour>().ToList()) {
                var m = PlayerLoopHost.Message(mb.GetType(), methodName, 1) ?? PlayerLoopHost.Message(mb.GetType(), methodName, 0);
                if (m == null) continue;
                found = true;
                PlayerLoopHost.Invoke(mb, m, m.GetParameters().Length == 1 ? new[] { value } : null);
            }
            if (!found) Console.WriteLine("SendMessage " + methodName + " has no receiver!");
        }
    }

    public class Component : Object {
        internal GameObject go;
        public GameObject gameObject => go;
        public Transform transform => go.tr;
        public T GetComponent<T>() => go.GetComponent<T>();
        public Component GetComponent(Type type) => go.GetComponent(type);
        public T[] GetComponents<T>() => go.GetComponents<T>();
    }

    public class Transform : Component {
        internal Transform par;
        internal List<Transform> kids = new List<Transform>();
        internal Vector3 lp;
        internal Quaternion lr = Quaternion.identity;
        internal Vector3 ls = Vector3.one;

        public Transform parent => par;
        public virtual Vector3 localPosition { get => lp; set => lp = value; }
        public Quaternion localRotation { get => lr; set => lr = value; }
        public Vector3 localScale { get => ls; set => ls = value; }
        public Vector3 localEulerAngles { get => lr.eulerAngles; set => lr = Quaternion.Euler(value); }
        public Vector3 eulerAngles => rotation.eulerAngles;
        /// <summary>
        /// Nothing in this stub sets hasChanged; it changes only when assigned, while Unity sets it
        /// to true whenever the transform's position, rotation or scale changes.
        /// </summary>
        public bool hasChanged { get; set; }

        public Quaternion rotation {
            get => par == null ? lr : par.rotation * lr;
            set => lr = par == null ? value : Quaternion.Inverse(par.rotation) * value;
        }
        public Vector3 position {
            get => par == null ? localPosition : par.TransformPoint(localPosition);
            set => localPosition = par == null ? value : par.InverseTransformPoint(value);
        }
        internal Vector3 lossyScale => par == null ? ls : Vector3.Scale(par.lossyScale, ls);

        public Vector3 TransformPoint(Vector3 p) {
            var q = localPosition + lr * Vector3.Scale(ls, p);
            return par == null ? q : par.TransformPoint(q);
        }
        public Vector3 InverseTransformPoint(Vector3 p) {
            var q = Quaternion.Inverse(lr) * ((par == null ? p : par.InverseTransformPoint(p)) - localPosition);
            return new Vector3(q.x / ls.x, q.y / ls.y, q.z / ls.z);
        }

        public int childCount => kids.Count;
        public Transform GetChild(int index) => kids[index];

        public Transform Find(string path) {
            Transform t = this;
            foreach (var part in path.Split('/')) {
                t = t.kids.FirstOrDefault(k => k.go.nm == part);
                if (t == null) return null;
            }
            return t;
        }

        public void SetSiblingIndex(int index) {
            if (par != null) { par.kids.Remove(this); par.kids.Insert(Math.Min(index, par.kids.Count), this); }
            else if (!go.asset) { PlayerLoopHost.roots.Remove(go); PlayerLoopHost.roots.Insert(Math.Min(index, PlayerLoopHost.roots.Count), go); }
        }

        public void SetParent(Transform p) => SetParent(p, true);

        public void SetParent(Transform p, bool worldPositionStays) {
            // As in Unity, an object can't become its own parent or its descendant's child.
            for (var t = p; t != null; t = t.par) if (ReferenceEquals(t, this)) return;
            if (ReferenceEquals(p, par)) return;
            Vector3 wp = position, ws = lossyScale;
            Quaternion wr = rotation;
            if (par != null) par.kids.Remove(this); else PlayerLoopHost.roots.Remove(go);
            par = p;
            if (p != null) p.kids.Add(this); else if (!go.asset) PlayerLoopHost.roots.Add(go);
            if (worldPositionStays) {
                rotation = wr;
                var ps = p == null ? Vector3.one : p.lossyScale;
                ls = new Vector3(ws.x / ps.x, ws.y / ps.y, ws.z / ps.z);
                position = wp;
            }
            if (!go.asset) PlayerLoopHost.Refresh(go);
        }

        public void Rotate(Vector3 axis, float angle) => lr = lr * Quaternion.AngleAxis(angle, axis);
        public void Rotate(float x, float y, float z) => lr = lr * Quaternion.Euler(x, y, z);
    }

    // Keeps anchors, pivot, sizeDelta and anchoredPosition as Unity does; localPosition.xy is the anchor
    // reference point in the parent's rect plus anchoredPosition, so a child follows its parent's size.
    public sealed class RectTransform : Transform {
        Vector2 amin = new Vector2(0.5f, 0.5f), amax = new Vector2(0.5f, 0.5f), ap, sd = new Vector2(100, 100), pv = new Vector2(0.5f, 0.5f);

        public enum Axis { Horizontal, Vertical }

        public Vector2 anchorMin { get => amin; set => amin = value; }
        public Vector2 anchorMax { get => amax; set => amax = value; }
        public Vector2 anchoredPosition { get => ap; set => ap = value; }
        public Vector2 sizeDelta { get => sd; set => sd = value; }
        public Vector2 pivot { get => pv; set => pv = value; }

        Rect ParentRect => par is RectTransform r ? r.rect : new Rect(0, 0, 0, 0);

        Vector2 RefPoint {
            get {
                var p = ParentRect;
                return new Vector2(p.x + p.width * (amin.x + (amax.x - amin.x) * pv.x), p.y + p.height * (amin.y + (amax.y - amin.y) * pv.y));
            }
        }

        public override Vector3 localPosition {
            get { var r = RefPoint; return new Vector3(r.x + ap.x, r.y + ap.y, lp.z); }
            set { var r = RefPoint; ap = new Vector2(value.x - r.x, value.y - r.y); lp = value; }
        }

        public Rect rect {
            get {
                var p = ParentRect;
                float w = p.width * (amax.x - amin.x) + sd.x, h = p.height * (amax.y - amin.y) + sd.y;
                return new Rect(-pv.x * w, -pv.y * h, w, h);
            }
        }

        public Vector2 offsetMin {
            get => ap - Vector2.Scale(sd, pv);
            set { var d = value - offsetMin; sd -= d; ap += Vector2.Scale(d, new Vector2(1 - pv.x, 1 - pv.y)); }
        }

        public Vector2 offsetMax {
            get => ap + Vector2.Scale(sd, new Vector2(1 - pv.x, 1 - pv.y));
            set { var d = value - offsetMax; sd += d; ap += Vector2.Scale(d, pv); }
        }

        public void SetSizeWithCurrentAnchors(Axis axis, float size) {
            var p = ParentRect;
            if (axis == Axis.Horizontal) sd.x = size - p.width * (amax.x - amin.x);
            else sd.y = size - p.height * (amax.y - amin.y);
        }

        // Bottom-left, top-left, top-right, bottom-right, in world space.
        public void GetWorldCorners(Vector3[] corners) {
            // A null array or one with fewer than four elements throws here, where Unity logs an
            // error and returns without writing any corner.
            var r = rect;
            corners[0] = TransformPoint(new Vector3(r.xMin, r.yMin, 0));
            corners[1] = TransformPoint(new Vector3(r.xMin, r.yMax, 0));
            corners[2] = TransformPoint(new Vector3(r.xMax, r.yMax, 0));
            corners[3] = TransformPoint(new Vector3(r.xMax, r.yMin, 0));
        }
    }

    public class MonoBehaviour : Component {
        internal bool awoken, on, started;
        internal List<Coroutine> routines = new List<Coroutine>();

        public Coroutine StartCoroutine(IEnumerator routine) {
            var c = new Coroutine { owner = this };
            c.stack.Push(routine);
            routines.Add(c);
            PlayerLoopHost.routines.Add(c);
            // The routine runs up to its first yield even when the object is inactive, and the
            // coroutine is then dropped at the next frame because its owner is not on; Unity
            // refuses to start a coroutine on an inactive object and logs an error.
            PlayerLoopHost.Step(c);
            return c;
        }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ExecuteInEditMode : Attribute { }

    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction {
        internal MonoBehaviour owner;
        internal Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal object wait;
        internal int frame;
        internal float resumeAt;
        internal bool done;
    }

    public sealed class WaitForSeconds : YieldInstruction {
        internal float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public class AsyncOperation : YieldInstruction {
        internal Func<bool> finished;
        public bool isDone => finished();
    }
}

namespace UnityEngine.SceneManagement {
    public struct Scene {
        public GameObject[] GetRootGameObjects() => PlayerLoopHost.roots.ToArray();
    }

    public static class SceneManager {
        public static Scene GetActiveScene() => new Scene();
    }
}
