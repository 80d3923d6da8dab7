// Stand-in for UnityEngine's static services: Time, Screen, Input, Application, PlayerPrefs,
// Resources, Debug, LayerMask, and the asset types the scripts load (TextAsset from the files
// under Resources, blank Sprite, Material, AudioClip and RenderTexture placeholders).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
        public static float unscaledTime { get; internal set; }
        public static float unscaledDeltaTime { get; internal set; }
        public static float fixedDeltaTime = 0.02f;
        /// <summary>0 stops scaled time: WaitForSeconds and Destroy delays wait, Update still runs.</summary>
        public static float timeScale = 1;
    }

    public static class Screen
    {
        public static int width => EngineHost.ScreenWidth;
        public static int height => EngineHost.ScreenHeight;
    }

    public enum KeyCode { None, Escape, Home }

    public struct Touch
    {
        public Vector2 position;
        public Vector2 deltaPosition;
    }

    /// <summary>What the host set for the current frame (EngineHost.PressKey, Click, SetTouches).</summary>
    public static class Input
    {
        public static bool GetKeyDown(KeyCode key) => EngineHost.keysDown.Contains(key);
        /// <summary>
        /// Unlike Unity, where GetKey is true on every frame the key is held and GetKeyDown only on
        /// the frame it goes down, both read the same set in this stub, so both give the same
        /// answer.
        /// </summary>
        public static bool GetKey(KeyCode key) => EngineHost.keysDown.Contains(key);
        /// <summary>
        /// Any button but 0 gives false in this stub, while Unity also reports the right button (1)
        /// and the middle button (2).
        /// </summary>
        public static bool GetMouseButtonDown(int button) => button == 0 && EngineHost.mouseDown;
        public static Vector3 mousePosition => EngineHost.mousePosition;
        public static int touchCount => EngineHost.touches.Length;
        public static Touch GetTouch(int index) => EngineHost.touches[index];
    }

    public enum ThreadPriority { Low, BelowNormal, Normal, High }

    public static class Application
    {
        public static string persistentDataPath
        {
            get
            {
                Directory.CreateDirectory(EngineHost.PersistentDataPath);
                return EngineHost.PersistentDataPath;
            }
        }
        public static ThreadPriority backgroundLoadingPriority = ThreadPriority.Normal;
        public static void Quit() => EngineHost.Quit();
        public static void LoadLevel(string name) => SceneManagement.SceneManager.LoadScene(name);
    }

    /// <summary>Ints and floats kept in memory for the run.</summary>
    public static class PlayerPrefs
    {
        private static readonly Dictionary<string, object> values = new Dictionary<string, object>();
        public static int GetInt(string key, int defaultValue = 0) => values.TryGetValue(key, out var v) && v is int i ? i : defaultValue;
        public static void SetInt(string key, int value) => values[key] = value;
        public static float GetFloat(string key, float defaultValue = 0) => values.TryGetValue(key, out var v) && v is float f ? f : defaultValue;
        public static void SetFloat(string key, float value) => values[key] = value;
        public static void DeleteAll() => values.Clear();
    }

    /// <summary>Prefabs the host registered, text files under Resources next to the game's
    /// assembly, and blank placeholders for missing art.</summary>
    public static class Resources
    {
        private static readonly string[] textExtensions = { ".txt", ".json", ".bytes", ".csv", ".xml" };
        private static readonly Type[] art = { typeof(Sprite), typeof(Material), typeof(AudioClip), typeof(Texture) };

        public static Object Load(string path)
        {
            path = path.Replace('\\', '/');
            if (EngineHost.prefabs.TryGetValue(path, out var prefab) && prefab) return prefab;
            var file = textExtensions.Select(e => Path.Combine(AppContext.BaseDirectory, "Resources", path + e)).FirstOrDefault(File.Exists);
            return file == null ? null : new TextAsset(File.ReadAllText(file)) { name = Path.GetFileName(path) };
        }

        public static T Load<T>(string path) where T : Object
        {
            if (Load(path) is T found) return found;
            // Unity's Resources.Load gives null where no asset exists. This stub instead gives a
            // blank Sprite, Material, AudioClip or Texture, made once per path and type and then
            // reused.
            if (!art.Any(t => t.IsAssignableFrom(typeof(T)))) return null;
            path = path.Replace('\\', '/');
            if (!EngineHost.placeholders.TryGetValue((path, typeof(T)), out var blank))
            {
                blank = EngineHost.CreateAsset(typeof(T));
                blank.name = Path.GetFileName(path);
                EngineHost.placeholders[(path, typeof(T))] = blank;
            }
            return (T)blank;
        }
    }

    public static class Debug
    {
        /// <summary>
        /// Log, LogWarning and LogError discard their message in this stub, while Unity writes it
        /// to the console and the log.
        /// </summary>
        public static void Log(object message) { }
        public static void LogWarning(object message) { }
        public static void LogError(object message) { }
        public static void LogException(Exception exception) => EngineHost.LoggedExceptions.Add(exception);
        public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
    }

    public struct LayerMask
    {
        private static readonly string[] names = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "", "Monster", "Player", "IgnorePlayerMonster" };
        public static int NameToLayer(string layerName) => Array.IndexOf(names, layerName);
        public static int GetMask(params string[] layerNames) =>
            layerNames.Select(NameToLayer).Where(i => i >= 0).Aggregate(0, (mask, i) => mask | 1 << i);
    }

    public class TextAsset : Object
    {
        public string text { get; }
        public TextAsset(string text) { this.text = text; }
    }

    public class Texture : Object { }
    public class RenderTexture : Texture { }
    public class Sprite : Object { }
    public class AudioClip : Object { }

    /// <summary>Keeps the float properties set on it, as a shader would read them.</summary>
    public class Material : Object
    {
        private readonly Dictionary<string, float> floats = new Dictionary<string, float>();
        public void SetFloat(string property, float value) => floats[property] = value;
        public float GetFloat(string property) => floats.TryGetValue(property, out var v) ? v : 0;
    }
}
