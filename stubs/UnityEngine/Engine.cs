// Stand-in for Unity's engine services: time, input, screen, application, prefs, log, camera, 2D raycasts,
// layers and the loading of prefabs (Resources) and bundles (AssetBundle).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json.Linq;

namespace UnityEngine {
    public enum RuntimePlatform { OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, Android = 11 }

    public enum KeyCode { Escape = 27 }

    public static class Time {
        /// <summary>
        /// This value is fixed at one sixtieth of a second in this stub. Unity gives the measured
        /// length of the last frame.
        /// </summary>
        public static float deltaTime => 1f / 60;
        public static float time => (float)(PlayerLoopHost.frame / 60.0);
    }

    public struct Touch {
        public Vector2 position { get; internal set; }
    }

    public static class Input {
        internal static bool mouse, mousePrev;
        internal static Vector3 mousePos;
        internal static Touch[] touchList = new Touch[0];
        internal static HashSet<KeyCode> keys = new HashSet<KeyCode>(), keysPrev = new HashSet<KeyCode>();

        public static Vector3 mousePosition => mousePos;
        /// <summary>
        /// Only button 0 is ever reported here. Unity also reports the right and middle buttons.
        /// </summary>
        public static bool GetMouseButtonDown(int button) => button == 0 && mouse && !mousePrev;
        public static bool GetMouseButtonUp(int button) => button == 0 && !mouse && mousePrev;
        public static Touch[] touches => (Touch[])touchList.Clone();
        public static bool GetKeyDown(KeyCode key) => keys.Contains(key) && !keysPrev.Contains(key);
    }

    public static class Screen {
        public static int width { get; private set; } = 720;
        public static int height { get; private set; } = 1280;
        /// <summary>
        /// The fullscreen and refresh-rate arguments are ignored here, while Unity applies them.
        /// </summary>
        public static void SetResolution(int width, int height, bool fullscreen, int preferredRefreshRate) {
            Screen.width = width;
            Screen.height = height;
        }
    }

    public static class Application {
        internal static string data;
        /// <summary>
        /// This stub always reports WindowsPlayer, and version is always 1.0.0. Unity reports the
        /// running platform and the project's version setting.
        /// </summary>
        public static RuntimePlatform platform => RuntimePlatform.WindowsPlayer;
        public static string dataPath => data;
        public static string version => "1.0.0";
        public static void Quit() {
            Console.WriteLine("quit");
            PlayerLoopHost.Quit = true;
        }
    }

    // Kept in ./PlayerPrefs.json of the working folder.
    public static class PlayerPrefs {
        const string File = "PlayerPrefs.json";
        static JObject prefs;
        static JObject P => prefs ??= System.IO.File.Exists(File) ? JObject.Parse(System.IO.File.ReadAllText(File)) : new JObject();

        public static bool HasKey(string key) => P[key] != null;
        public static string GetString(string key, string defaultValue = "") => P[key]?.Type == JTokenType.String ? (string)P[key] : defaultValue;
        /// <summary>
        /// Every set rewrites the file at once here. Unity keeps changes in memory until Save or a
        /// normal quit.
        /// </summary>
        public static void SetString(string key, string value) { P[key] = value; Save(); }
        public static void SetInt(string key, int value) { P[key] = value; Save(); }
        public static void Save() => System.IO.File.WriteAllText(File, P.ToString());
    }

    public static class SystemInfo {
        // Stable per working folder.
        public static string deviceUniqueIdentifier =>
            Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(Directory.GetCurrentDirectory()))).ToLowerInvariant();
    }

    public static class Debug {
        internal static readonly List<string> lines = new List<string>();
        public static void Log(object message) {
            var text = message == null ? "Null" : message.ToString();
            lines.Add(text);
            Console.WriteLine(text);
        }
    }

    public struct LayerMask {
        public int value;
        public static implicit operator int(LayerMask mask) => mask.value;
        public static implicit operator LayerMask(int value) => new LayerMask { value = value };
        public static int NameToLayer(string layerName) {
            // Only Unity's built-in layer names are known here, so a layer named in project
            // settings gives -1. Unity gives its number.
            switch (layerName) {
                case "Default": return 0;
                case "TransparentFX": return 1;
                case "Ignore Raycast": return 2;
                case "Water": return 4;
                case "UI": return 5;
                default: return -1;
            }
        }
    }

    // Orthographic; world point = camera position + rotation * (offset from the screen centre in world units, z).
    public sealed class Camera : Component {
        /// <summary>
        /// Setting this false changes nothing in this stub, which always maps orthographically.
        /// Unity then projects in perspective.
        /// </summary>
        public bool orthographic { get; set; } = true;
        public float orthographicSize { get; set; } = 5;
        float aspect => (float)Screen.width / Screen.height;
        public RenderTexture targetTexture { get; set; }

        public static Camera main => PlayerLoopHost.All().Where(g => g.tag == "MainCamera" && g.activeInHierarchy)
            .Select(g => g.GetComponent<Camera>()).FirstOrDefault(c => c != null);

        public Vector3 ScreenToWorldPoint(Vector3 p) {
            float h = orthographicSize;
            var local = new Vector3((p.x / Screen.width - 0.5f) * 2 * h * aspect, (p.y / Screen.height - 0.5f) * 2 * h, p.z);
            return transform.position + transform.rotation * local;
        }

        public Vector3 WorldToScreenPoint(Vector3 p) {
            float h = orthographicSize;
            var l = Quaternion.Inverse(transform.rotation) * (p - transform.position);
            return new Vector3((l.x / (2 * h * aspect) + 0.5f) * Screen.width, (l.y / (2 * h) + 0.5f) * Screen.height, l.z);
        }

        // Nothing is drawn: the target stays blank. It prints what it would draw of its own, the active objects
        // it carries (a capture camera's watermark): "render Camera: CopyRight Pic".
        public void Render() => Console.WriteLine("render " + gameObject.name + ":" +
            string.Concat(gameObject.Tree().Skip(1).Where(g => g.activeInHierarchy).Select(g => " " + g.name)));
    }

    public sealed class BoxCollider2D : Component {
        public Vector2 size { get; set; } = new Vector2(1, 1);
        public Vector2 offset { get; set; }

        internal bool Holds(Vector2 point) {
            var t = transform;
            var l = t.InverseTransformPoint(new Vector3(point.x, point.y, t.position.z));
            return Math.Abs(l.x - offset.x) <= Math.Abs(size.x) / 2 && Math.Abs(l.y - offset.y) <= Math.Abs(size.y) / 2;
        }
    }

    public struct RaycastHit2D {
        internal RaycastHit2D(Transform transform) { this.transform = transform; }
        public Transform transform { get; }
    }

    public static class Physics2D {
        // A point test (the project always casts with a zero direction): the active boxes on the masked
        // layers that hold the point, front (most negative world z) first; at equal z the one drawn later
        // (a child over its parent) first.
        public static RaycastHit2D[] RaycastAll(Vector2 origin, Vector2 direction, float distance, int layerMask) =>
            PlayerLoopHost.All().Where(g => g.activeInHierarchy && (layerMask & (1 << g.layer)) != 0)
                .SelectMany(g => g.comps.OfType<BoxCollider2D>()).Where(b => b.Holds(origin)).Reverse()
                .OrderBy(b => b.transform.position.z).Select(b => new RaycastHit2D(b.transform)).ToArray();
    }

    // Prefabs are JSON object trees under <dataPath>/Resources (see the helpers' contract).
    public static class Resources {
        static readonly Dictionary<string, GameObject> loaded = new Dictionary<string, GameObject>();

        public static T Load<T>(string path) where T : Object {
            if (!loaded.TryGetValue(path, out var g)) {
                var file = Path.Combine(Application.dataPath, "Resources", path + ".json");
                loaded[path] = g = File.Exists(file) ? Build(JObject.Parse(File.ReadAllText(file))) : null;
            }
            return g == null ? null : g as T ?? g.GetComponent<T>();
        }

        // Builds an asset tree (outside the scene: no messages); PlayerLoopHost.Place puts one in the scene.
        internal static GameObject Build(JObject j) {
            var g = new GameObject((string)j["name"], true);
            var names = j["components"]?.Values<string>().ToList() ?? new List<string>();
            if (names.Contains("UnityEngine.RectTransform")) g.AddComponent(typeof(RectTransform));
            g.tag = (string)j["tag"] ?? "Untagged";
            g.self = (bool?)j["active"] ?? true;
            foreach (var n in names.Where(n => n != "UnityEngine.RectTransform" && n != "UnityEngine.Transform"))
                g.AddComponent(AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(n)).FirstOrDefault(t => t != null)
                    ?? throw new TypeLoadException("No type " + n));
            if (j["size"] is JArray s) ((RectTransform)g.tr).sizeDelta = new Vector2((float)s[0], (float)s[1]);
            if (j["position"] is JArray p) ((RectTransform)g.tr).anchoredPosition = new Vector2((float)p[0], (float)p[1]);
            foreach (var c in j["children"] ?? new JArray()) Build((JObject)c).tr.SetParent(g.tr, false);
            return g;
        }
    }

    public sealed class AssetBundle : Object {
        // A bundle file that exists loads; a missing one gives null.
        public static AssetBundle LoadFromFile(string path) => File.Exists(path) ? new AssetBundle { nm = Path.GetFileName(path) } : null;

        /// <summary>
        /// Any name gives a new blank asset here, even one the bundle lacks. Unity returns null for
        /// that.
        /// </summary>
        public T LoadAsset<T>(string name) where T : Object {
            var asset = (T)Activator.CreateInstance(typeof(T), true);
            asset.name = name;
            return asset;
        }

        /// <summary>
        /// Unload does nothing and the name list is always empty here. Unity frees the bundle and
        /// lists its assets.
        /// </summary>
        public void Unload(bool unloadAllLoadedObjects) { }
        public string[] GetAllAssetNames() => new string[0];
    }
}
