// Stand-in for the Unity engine, which is not on these machines: only the members that the
// patcher scripts and the start program call, doing here what the engine would. It is not Unity.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;

        /// <summary>
        /// False for null or destroyed, as in the engine.
        /// </summary>
        public static implicit operator bool(Object obj)
        {
            return !ReferenceEquals(obj, null) && !obj.destroyed;
        }

        /// <summary>
        /// Scenes are only recorded here, never unloaded, so every object already outlives a load.
        /// </summary>
        public static void DontDestroyOnLoad(Object target) { }

        public static void DestroyImmediate(Object obj)
        {
            obj.destroyed = true;
            GameObject gameObject = obj as GameObject;
            if (gameObject == null) return;
            foreach (Component component in gameObject.components) component.destroyed = true;
            GameObject.live.Remove(gameObject);
        }
    }

    public sealed class GameObject : Object
    {
        internal static readonly List<GameObject> live = new List<GameObject>();
        internal readonly List<Component> components = new List<Component>();
        public string name;

        public GameObject(string name = "GameObject")
        {
            this.name = name;
            live.Add(this);
        }

        /// <summary>
        /// Gives each public UnityEvent field an empty event, as the serializer does, then calls
        /// Awake at once.
        /// </summary>
        public T AddComponent<T>() where T : Component, new()
        {
            T component = new T();
            component.gameObject = this;
            foreach (FieldInfo field in typeof(T).GetFields(BindingFlags.Public | BindingFlags.Instance))
                if (typeof(Events.UnityEvent).IsAssignableFrom(field.FieldType) && field.GetValue(component) == null)
                    field.SetValue(component, Activator.CreateInstance(field.FieldType));
            components.Add(component);
            EngineLoop.Call(component, "Awake");
            return component;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
    }

    public class MonoBehaviour : Component
    {
        internal bool started;

        /// <summary>
        /// Runs the routine to its first yield now, then one step a frame.
        /// </summary>
        public void StartCoroutine(IEnumerator routine)
        {
            if (EngineLoop.Step(routine)) EngineLoop.coroutines.Add(new KeyValuePair<MonoBehaviour, IEnumerator>(this, routine));
        }
    }

    public class ScriptableObject : Object { }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute { }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        public RequireComponent(Type type) { }
    }

    /// <summary>
    /// The engine's part: one call runs one frame. Start once before a component's first Update,
    /// then Update on each live component, then one step of each coroutine. An exception is logged
    /// and the frame goes on, as in the engine.
    /// </summary>
    public static class EngineLoop
    {
        internal static readonly List<KeyValuePair<MonoBehaviour, IEnumerator>> coroutines = new List<KeyValuePair<MonoBehaviour, IEnumerator>>();

        public static void RunFrame()
        {
            List<MonoBehaviour> behaviours = GameObject.live.SelectMany(g => g.components).OfType<MonoBehaviour>().ToList();
            foreach (MonoBehaviour behaviour in behaviours)
            {
                if (!behaviour || behaviour.started) continue;
                behaviour.started = true;
                Call(behaviour, "Start");
            }
            foreach (MonoBehaviour behaviour in behaviours)
                if (behaviour) Call(behaviour, "Update");
            foreach (KeyValuePair<MonoBehaviour, IEnumerator> coroutine in coroutines.ToList())
                if (!coroutine.Key || !Step(coroutine.Value)) coroutines.Remove(coroutine);
        }

        internal static void Call(Component component, string message)
        {
            MethodInfo method = component.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes);
            if (method == null) return;
            try { method.Invoke(component, null); }
            catch (TargetInvocationException ex) { Debug.LogError(ex.InnerException); }
        }

        internal static bool Step(IEnumerator routine)
        {
            try { return routine.MoveNext(); }
            catch (Exception ex) { Debug.LogError(ex); return false; }
        }
    }

    public static class Debug
    {
        public static void Log(object message) { Console.WriteLine(message); }

        public static void LogError(object message) { Console.Error.WriteLine(message); }
    }

    public static class Resources
    {
        /// <summary>
        /// Reads Resources/PATH.asset from the build output: the first line is the full name of a
        /// ScriptableObject class, each other line "field: value".
        /// </summary>
        public static Object Load(string path)
        {
            string[] lines = File.ReadAllLines(Path.Combine(AppContext.BaseDirectory, "Resources", path + ".asset"));
            Type type = AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(lines[0].Trim())).First(t => t != null);
            Object asset = (Object)Activator.CreateInstance(type);
            foreach (string line in lines.Skip(1).Where(l => l.Contains(':')))
            {
                int colon = line.IndexOf(':');
                FieldInfo field = type.GetField(line.Substring(0, colon).Trim());
                field.SetValue(asset, Convert.ChangeType(line.Substring(colon + 1).Trim(), field.FieldType, CultureInfo.InvariantCulture));
            }
            return asset;
        }

        public static void UnloadAsset(Object assetToUnload) { }

        public static void UnloadUnusedAssets() { }
    }

    public static class Application
    {
        /// <summary>
        /// As in a standalone player: a data folder inside the game folder, which is the working
        /// directory.
        /// </summary>
        public static string dataPath { get { return Path.Combine(Directory.GetCurrentDirectory(), "Data"); } }
    }

    public static class Caching
    {
        /// <summary>
        /// Nothing is cached here.
        /// </summary>
        public static bool ClearCache() { return true; }
    }

    /// <summary>
    /// Downloads the URL in the background.
    /// </summary>
    public class WWW
    {
        static readonly HttpClient client = new HttpClient();
        volatile bool done;
        long received, length = -1;
        byte[] data = new byte[0];

        public WWW(string url)
        {
            Task.Run(() => Download(url));
        }

        public bool isDone { get { return done; } }

        public float progress { get { return done ? 1f : length > 0 ? (float)received / length : 0f; } }

        public byte[] bytes { get { return data; } }

        /// <summary>
        /// The failure's message, or null when the download succeeded.
        /// </summary>
        public string error { get; private set; }

        async Task Download(string url)
        {
            try
            {
                using (HttpResponseMessage response = await client.GetAsync(url, HttpCompletionOption.ResponseHeadersRead))
                using (Stream body = await response.Content.ReadAsStreamAsync())
                {
                    if (!response.IsSuccessStatusCode) error = (int)response.StatusCode + " " + response.ReasonPhrase;
                    length = response.Content.Headers.ContentLength ?? -1;
                    MemoryStream memory = new MemoryStream();
                    byte[] buffer = new byte[81920];
                    int read;
                    while ((read = await body.ReadAsync(buffer, 0, buffer.Length)) > 0)
                    {
                        memory.Write(buffer, 0, read);
                        received += read;
                    }
                    data = memory.ToArray();
                }
            }
            catch (Exception ex)
            {
                Debug.LogError(ex);
                error = ex.Message;
            }
            done = true;
        }
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public class UnityEvent
    {
        UnityAction calls;

        public void AddListener(UnityAction call) { calls += call; }

        public void Invoke() { if (calls != null) calls(); }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
        public int buildIndex { get; internal set; }
    }

    /// <summary>
    /// Records which scene is active; the scenes themselves are not here.
    /// </summary>
    public static class SceneManager
    {
        static Scene active;

        public static Scene GetActiveScene() { return active; }

        public static void LoadScene(int sceneBuildIndex) { active = new Scene { name = "", buildIndex = sceneBuildIndex }; }

        public static void LoadScene(string sceneName) { active = new Scene { name = sceneName, buildIndex = -1 }; }
    }
}

namespace UnityEngine.UI
{
    public class Text : MonoBehaviour
    {
        public string text { get; set; }
    }

    public class Image : MonoBehaviour
    {
        public float fillAmount { get; set; }
    }

    public class Dropdown : MonoBehaviour
    {
        public int value { get; set; }
    }
}
