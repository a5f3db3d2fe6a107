// Stand-in for the Unity engine (UnityEngine): saved data, bundled resources, JSON, time, input and
// the plain components (sound, animation, colliders, meshes) that remember what they were told.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace UnityEngine
{
    /// <summary>Kept in prefs.json under Application.persistentDataPath, written on each change.</summary>
    public static class PlayerPrefs
    {
        /// <summary>
        /// Loaded from prefs.json on first use, and each set rewrites the file, whereas Unity
        /// writes to its platform store on Save or on quit.
        /// </summary>
        static Dictionary<string, JsonElement> prefs;

        static Dictionary<string, JsonElement> Prefs
        {
            get
            {
                string file = Path.Combine(Application.persistentDataPath, "prefs.json");
                prefs ??= File.Exists(file) ? JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(file)) : new Dictionary<string, JsonElement>();
                return prefs;
            }
        }

        static void Set(string key, object value)
        {
            Prefs[key] = JsonSerializer.SerializeToElement(value);
            File.WriteAllText(Path.Combine(Application.persistentDataPath, "prefs.json"), JsonSerializer.Serialize(prefs));
        }

        public static int GetInt(string key, int defaultValue = 0) =>
            Prefs.TryGetValue(key, out JsonElement v) && v.ValueKind == JsonValueKind.Number ? v.GetInt32() : defaultValue;

        public static string GetString(string key, string defaultValue = "") =>
            Prefs.TryGetValue(key, out JsonElement v) && v.ValueKind == JsonValueKind.String ? v.GetString() : defaultValue;

        public static void SetInt(string key, int value) => Set(key, value);
        public static void SetString(string key, string value) => Set(key, value);
        public static bool HasKey(string key) => Prefs.ContainsKey(key);

        public static void DeleteAll()
        {
            Prefs.Clear();
            File.Delete(Path.Combine(Application.persistentDataPath, "prefs.json"));
        }

        /// <summary>Every saved value, for a host to print.</summary>
        public static IEnumerable<string> Entries => Prefs.OrderBy(p => p.Key).Select(p => p.Key + " = " + p.Value);
    }

    public class TextAsset : Object
    {
        public string text;
        public override string ToString() => text;
    }

    public static class Resources
    {
        /// <summary>The text file of that name (any extension) under Resources beside the build.</summary>
        public static Object Load(string path)
        {
            string folder = Path.Combine(AppContext.BaseDirectory, "Resources", Path.GetDirectoryName(path) ?? "");
            string file = Directory.Exists(folder) ? Directory.GetFiles(folder, Path.GetFileName(path) + ".*").FirstOrDefault() : null;
            // Any matching file becomes a TextAsset holding its text, whereas Unity returns an
            // asset of the file's own type, such as a texture.
            return file == null ? null : new TextAsset { name = Path.GetFileName(path), text = File.ReadAllText(file) };
        }
    }

    public static class JsonUtility
    {
        public static T FromJson<T>(string json)
        {
            T value = JsonSerializer.Deserialize<T>(json, Engine.json);
            Engine.Fill(value);
            return value;
        }

        public static string ToJson(object obj) => JsonSerializer.Serialize(obj, obj.GetType(), Engine.json);
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Console.WriteLine(message);
        }
    }

    public static class Application
    {
        public static bool isPlaying = true;
        public static int targetFrameRate;

        /// <summary>The folder named by MAZE_DATA_DIR, else one in this machine's local application data.</summary>
        public static string persistentDataPath => Directory.CreateDirectory(Environment.GetEnvironmentVariable("MAZE_DATA_DIR")
            ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "MazeGame")).FullName;

        public static void OpenURL(string url)
        {
            // Only logs it; Unity opens the address.
            Debug.Log("OpenURL " + url);
        }
    }

    public static class Screen
    {
        public static int sleepTimeout;
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
    }

    public static class Time
    {
        public static float timeScale = 1f;
        /// <summary>
        /// deltaTime is a fixed 1/30 s frame times timeScale, while Unity measures the real length
        /// of the last frame.
        /// </summary>
        internal static bool inFixedStep;
        // In FixedUpdate it is the fixed step, whatever the scale.
        public static float deltaTime => inFixedStep ? 1f / 30f : timeScale / 30f;
    }

    /// <summary>Set by the host: a touch also counts as mouse button 0, as on a phone.</summary>
    public static class Input
    {
        public static int touchCount;
        public static Vector3 mousePosition;
        public static Vector3 acceleration;
        public static bool GetMouseButton(int button) => button == 0 && touchCount > 0;
    }

    public class Camera : Behaviour
    {
        public static Camera main => GameObject.FindGameObjectsWithTag("MainCamera").Select(o => o.GetComponent<Camera>()).FirstOrDefault(c => c != null);

        /// <summary>Looking down on the maze: screen x and y are world x and z.</summary>
        public Vector3 ScreenToWorldPoint(Vector3 position) => new Vector3(position.x, 0, position.y);
    }

    public class Animation : Behaviour
    {
        public string lastPlayed;
        public int plays;

        /// <summary>
        /// Always true, and plays nothing; Unity returns false when the clip cannot be played.
        /// </summary>
        public bool Play(string clip = "default")
        {
            lastPlayed = clip;
            plays++;
            return true;
        }
    }

    public class Animator : Behaviour
    {
        public readonly Dictionary<string, object> values = new Dictionary<string, object>();
        public void SetFloat(string name, float value) => values[name] = value;
        public void SetBool(string name, bool value) => values[name] = value;
        public void SetTrigger(string name) => values[name] = "trigger";
    }

    public class AudioSource : Behaviour
    {
        /// <summary>
        /// Stays true until Pause, while in Unity it turns false when the clip ends.
        /// </summary>
        public bool isPlaying;
        public int plays;

        public void Play()
        {
            isPlaying = true;
            plays++;
        }

        public void Pause()
        {
            isPlaying = false;
        }
    }

    public class Collider : Component
    {
        public bool enabled = true;
        public bool isTrigger;
    }

    public class Collision
    {
        public GameObject gameObject;
        public Transform transform => gameObject.transform;
    }

    public class Sprite : Object { }
    public class Texture : Object { }
    public class Mesh : Object { }

    public class Material : Object
    {
        public Texture mainTexture;
    }

    public class SpriteRenderer : Component
    {
        public Sprite sprite;
    }

    public class MeshFilter : Component
    {
        public Mesh mesh;
    }

    public class MeshRenderer : Component
    {
        public Material material;
    }

    public class CanvasGroup : Component
    {
        public float alpha = 1f;
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public class HideInInspector : Attribute { }

    [AttributeUsage(AttributeTargets.Class)]
    public class ExecuteInEditMode : Attribute { }
}
