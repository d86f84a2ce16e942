// Stand-in for the Unity engine's built-in components and services: renderers, sprites, particles, an
// Animator that plays named states and fires their clip events, 2D colliders with point queries,
// cameras, the pointer (Input), PlayerPrefs, Debug and Resources.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public class Renderer : Component
    {
        private Material mat;
        public bool enabled { get; set; } = true;
        public int sortingOrder { get; set; }
        /// <summary>
        /// Reading material makes one white Material for this renderer on first use, unlike Unity,
        /// which gives a copy of the shared material.
        /// </summary>
        public Material material { get { return mat ?? (mat = new Material()); } set { mat = value; } }
    }

    public sealed class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
    }

    public class MeshRenderer : Renderer { }

    public class Material : Object
    {
        public Color color { get; set; } = Color.white;
        /// <summary>
        /// Only "_Color" is stored, into color; other property names are ignored, unlike Unity,
        /// which keeps any named color.
        /// </summary>
        public void SetColor(string name, Color value) { if (name == "_Color") color = value; }
    }

    /// <summary>Sprite art; the host makes blank placeholders of a size.</summary>
    public sealed class Sprite : Object
    {
        public Bounds bounds { get; private set; }
        public static Sprite Create(string name, float width, float height)
        {
            return new Sprite { name = name, bounds = new Bounds(Vector3.zero, new Vector3(width, height, 0)) };
        }
    }

    public class TextAsset : Object
    {
        public TextAsset(string text) { this.text = text; }
        public string text { get; private set; }
    }

    public static class Resources
    {
        /// <summary>Reads Resources/PATH.txt beside the program as a TextAsset; a Sprite is a blank
        /// placeholder of that name, as there is no art here.</summary>
        public static T Load<T>(string path) where T : Object
        {
            if (typeof(T) == typeof(Sprite))
            {
                // Any path gives a 1 by 1 placeholder Sprite, even when no asset exists, unlike
                // Unity, which returns null when nothing is found.
                return Sprite.Create(Path.GetFileName(path), 1, 1) as T;
            }
            var file = Path.Combine(AppContext.BaseDirectory, "Resources", path + ".txt");
            // Only TextAsset is read from disk; any other type gives null here.
            if (typeof(T) == typeof(TextAsset) && File.Exists(file))
            {
                return new TextAsset(File.ReadAllText(file)) { name = Path.GetFileName(path) } as T;
            }
            return null;
        }
    }

    public sealed class ParticleSystem : Component
    {
        private float elapsed;
        public float duration = 1f;
        public bool loop;
        public bool playOnAwake = true;
        public bool isPlaying { get; private set; }
        public bool isStopped { get { return !isPlaying; } }
        public int particleCount { get; private set; }

        public void Play() { Play(true); }
        public void Play(bool withChildren)
        {
            foreach (var ps in Targets(withChildren)) { ps.isPlaying = true; ps.elapsed = 0f; }
        }
        public void Stop() { Stop(true); }
        public void Stop(bool withChildren)
        {
            foreach (var ps in Targets(withChildren)) ps.isPlaying = false;
        }
        /// <summary>
        /// Emit only raises the count and never checks whether the system plays; particles never
        /// die, so particleCount never falls, unlike Unity.
        /// </summary>
        public void Emit(int count) { particleCount += count; }

        private IEnumerable<ParticleSystem> Targets(bool withChildren)
        {
            return withChildren ? gameObject.GetComponentsInChildren<ParticleSystem>(true) : new[] { this };
        }

        internal override void OnActivated() { if (playOnAwake) Play(false); }

        internal override void EngineUpdate()
        {
            if (!isPlaying) return;
            elapsed += Time.deltaTime;
            if (!loop && elapsed >= duration) isPlaying = false;
        }
    }

    /// <summary>Plays named states; each state has a length, clip events (a time and a message sent to
    /// this object) and the state that follows it; SetBool moves to the state a transition names.</summary>
    public class Animator : Behaviour
    {
        private class State
        {
            public string name, next;
            public float length;
            public readonly List<KeyValuePair<float, string>> events = new List<KeyValuePair<float, string>>();
        }

        private readonly List<State> states = new List<State>();
        private readonly List<Tuple<string, bool, string>> transitions = new List<Tuple<string, bool, string>>();
        private State current;
        private float statetime;
        private int fired;

        /// <summary>The state played when the Animator is enabled.</summary>
        public string entryState;

        public string CurrentState { get { return current?.name; } }
        public bool IsPlaying { get { return current != null && (statetime < current.length || fired < current.events.Count); } }

        public void AddState(string name, float length, string next = null)
        {
            states.Add(new State { name = name, length = length, next = next });
        }

        public void AddEvent(string state, float time, string function)
        {
            var s = states.First(x => x.name == state);
            s.events.Add(new KeyValuePair<float, string>(time, function));
            s.events.Sort((a, b) => a.Key.CompareTo(b.Key));
        }

        public void AddTransition(string parameter, bool value, string state)
        {
            transitions.Add(Tuple.Create(parameter, value, state));
        }

        public void Play(string stateName)
        {
            var s = states.FirstOrDefault(x => x.name == stateName);
            if (s == null)
            {
                Debug.LogWarning("Animator.GotoState: State could not be found: " + stateName);
                return;
            }
            current = s;
            statetime = 0f;
            fired = 0;
        }

        public void SetBool(string name, bool value)
        {
            var t = transitions.FirstOrDefault(x => x.Item1 == name && x.Item2 == value);
            // A matching transition jumps to its state at once, from any current state and with no
            // blending, unlike Unity, which stores the parameter and leaves the move to the
            // controller's transitions.
            if (t != null && CurrentState != t.Item3) Play(t.Item3);
        }

        internal override void OnActivated() { if (entryState != null) Play(entryState); }

        internal override void EngineUpdate()
        {
            if (current == null) return;
            var s = current;
            statetime += Time.deltaTime;
            while (current == s && fired < s.events.Count && s.events[fired].Key <= statetime + 1e-5f)
            {
                var function = s.events[fired++].Value;
                gameObject.SendMessage(function, null, SendMessageOptions.RequireReceiver);
            }
            if (current == s && statetime >= s.length && s.next != null) Play(s.next);
        }
    }

    public class Collider2D : Behaviour
    {
        public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }
    }

    public sealed class BoxCollider2D : Collider2D
    {
        public Vector2 size = Vector2.one;
        public Vector2 offset;
        public override Bounds bounds
        {
            // Size and offset are not scaled or rotated by the transform, unlike Unity's collider
            // bounds.
            get { return new Bounds(transform.position + (Vector3)offset, new Vector3(size.x, size.y, 0)); }
        }
    }

    public static class Physics2D
    {
        /// <summary>Every active, enabled collider under the point, nearest (lowest z) first.</summary>
        public static Collider2D[] OverlapPointAll(Vector2 point)
        {
            return SceneManager.LoadedScenes()
                .SelectMany(s => s.roots.ToList())
                .SelectMany(r => r.GetComponentsInChildren<Collider2D>(false))
                .Where(c => c.enabled && c.bounds.Contains(point))
                .OrderBy(c => c.transform.position.z)
                .ToArray();
        }
    }

    public sealed class Camera : Behaviour
    {
        /// <summary>Screen coordinates are world units offset by the camera's position.</summary>
        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            var p = transform.position;
            // No projection or pixel scale is applied, only an offset by the camera position,
            // unlike Unity.
            return new Vector3(position.x + p.x, position.y + p.y, position.z);
        }
    }

    public static class Input
    {
        private static Vector3 nextposition;
        private static bool nextheld, held, prevheld;

        public static Vector3 mousePosition { get; private set; }
        /// <summary>
        /// Only button 0 is reported; any other button always reads false, unlike Unity.
        /// </summary>
        public static bool GetMouseButtonDown(int button) { return button == 0 && held && !prevheld; }
        public static bool GetMouseButton(int button) { return button == 0 && held; }
        public static bool GetMouseButtonUp(int button) { return button == 0 && !held && prevheld; }

        /// <summary>Puts the pointer (the mouse or a touch) at a screen point, pressed or not, from the next frame.</summary>
        public static void SetPointer(Vector3 position, bool pressed)
        {
            nextposition = position;
            nextheld = pressed;
        }

        internal static void NextFrame()
        {
            prevheld = held;
            held = nextheld;
            mousePosition = nextposition;
        }
    }

    public static class PlayerPrefs
    {
        /// <summary>
        /// Values live only in memory until Engine.Reset clears them, unlike Unity, which saves
        /// them to disk.
        /// </summary>
        private static readonly Dictionary<string, object> prefs = new Dictionary<string, object>();

        public static string GetString(string key, string defaultValue = "")
        {
            return prefs.TryGetValue(key, out var v) && v is string s ? s : defaultValue;
        }
        public static void SetString(string key, string value) { prefs[key] = value; }
        public static void SetInt(string key, int value) { prefs[key] = value; }
        public static void DeleteAll() { prefs.Clear(); }
    }

    public enum LogType { Error, Assert, Warning, Log, Exception }

    public static class Application
    {
        /// <summary>Opening a link is reported, as there is no browser or mailer here.</summary>
        public static void OpenURL(string url) { Console.WriteLine("[url] " + url); }

        internal static void Log(string message, string stack, LogType type)
        {
            Console.WriteLine(type == LogType.Log ? message : "[" + type + "] " + message);
            if (type == LogType.Exception) Console.WriteLine(stack);
        }
    }

    public static class Debug
    {
        public static void Log(object message) { Application.Log(message?.ToString(), string.Empty, LogType.Log); }
        public static void LogWarning(object message) { Application.Log(message?.ToString(), string.Empty, LogType.Warning); }
        public static void LogError(object message) { Application.Log(message?.ToString(), string.Empty, LogType.Error); }
        public static void LogException(Exception e) { Application.Log(e.GetType().Name + ": " + e.Message, e.StackTrace, LogType.Exception); }
    }
}
