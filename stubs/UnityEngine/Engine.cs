// Stand-in for the Unity engine's player loop: simulated time, frames, lifecycle message dispatch and
// coroutines (null, WaitForSeconds, WaitWhile, a yielded Coroutine, IEnumerator or AsyncOperation).
// Engine is what the host uses to drive it: Frame() runs one frame.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator root;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal bool done;
        internal int waitframe = -1;
        internal float waituntil = -1f;
        internal Coroutine waitingon;
        internal AsyncOperation waitop;
        internal readonly List<Coroutine> waiters = new List<Coroutine>();
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current { get { return null; } }
        public bool MoveNext() { return keepWaiting; }
        public virtual void Reset() { }
    }

    public sealed class WaitWhile : CustomYieldInstruction
    {
        private readonly Func<bool> predicate;
        public WaitWhile(Func<bool> predicate) { this.predicate = predicate; }
        public override bool keepWaiting { get { return predicate(); } }
    }

    public class AsyncOperation : YieldInstruction
    {
        /// <summary>
        /// Only isDone is offered; Unity's AsyncOperation also has progress, allowSceneActivation
        /// and a completed event.
        /// </summary>
        public bool isDone { get; internal set; }
    }

    public static class Time
    {
        /// <summary>
        /// time and deltaTime move only when Engine.Frame runs, by its argument, and there is no
        /// timeScale, unlike Unity, where they follow real frame time scaled by Time.timeScale.
        /// </summary>
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
        /// <summary>
        /// This is the simulated Time.time, so it stands still between Frame calls and restarts at
        /// zero on Engine.Reset, unlike Unity's, which follows the real clock.
        /// </summary>
        public static float realtimeSinceStartup { get { return time; } }
        public static float timeSinceLevelLoad { get { return time - Engine.levelloadtime; } }
        public static int frameCount { get; internal set; }
    }

    public static class Engine
    {
        internal static int loading;
        internal static float levelloadtime;
        private static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        private static readonly List<Component> enginecomponents = new List<Component>();
        private static readonly List<MonoBehaviour> pendingawake = new List<MonoBehaviour>();
        private static readonly List<Coroutine> coroutines = new List<Coroutine>();
        private static readonly Dictionary<(Type, string, int), MethodInfo> methods = new Dictionary<(Type, string, int), MethodInfo>();

        /// <summary>The length in seconds of one frame of simulated time (60 frames a second).</summary>
        public const float FrameTime = 1f / 60f;

        /// <summary>The owners of coroutines that still move: they wait on the next frame, a time or a scene
        /// load, or on another coroutine that moves (not on a condition).</summary>
        public static IEnumerable<MonoBehaviour> MovingCoroutineOwners
        {
            get { return coroutines.Where(Moving).Select(c => c.owner).ToList(); }
        }

        private static bool Moving(Coroutine c)
        {
            if (c.done) return false;
            if (c.waitingon != null) return Moving(c.waitingon);
            return (c.waitframe >= 0 || c.waituntil >= 0f || c.waitop != null) && !(c.stack.Peek() is CustomYieldInstruction);
        }

        /// <summary>Runs one frame: scene loads, input, Start, Update, coroutines, engine components.</summary>
        public static void Frame(float deltaTime = FrameTime)
        {
            Time.frameCount++;
            Time.deltaTime = deltaTime;
            Time.time += deltaTime;
            SceneManager.ProcessLoads();
            Input.NextFrame();
            foreach (var mb in behaviours.ToList())
            {
                if (!mb.destroyed && !mb.started && mb.awoken && mb.isActiveAndEnabled)
                {
                    mb.started = true;
                    var result = Invoke(mb, "Start", null, out _);
                    if (result is IEnumerator routine) mb.StartCoroutine(routine);
                }
            }
            foreach (var mb in behaviours.ToList())
            {
                if (!mb.destroyed && mb.started && mb.isActiveAndEnabled) Invoke(mb, "Update", null, out _);
            }
            foreach (var c in coroutines.ToList())
            {
                if (c.done) continue;
                if ((c.waitframe >= 0 && c.waitframe < Time.frameCount) || (c.waituntil >= 0f && Time.time >= c.waituntil - 1e-5f)
                    || (c.waitop != null && c.waitop.isDone))
                {
                    Step(c);
                }
            }
            foreach (var c in enginecomponents.ToList())
            {
                if (!c.destroyed && c.gameObject.activeInHierarchy && (!(c is Behaviour b) || b.enabled)) c.EngineUpdate();
            }
            foreach (var mb in behaviours.ToList())
            {
                if (!mb.destroyed && mb.started && mb.isActiveAndEnabled) Invoke(mb, "LateUpdate", null, out _);
            }
            behaviours.RemoveAll(b => b.destroyed);
            enginecomponents.RemoveAll(b => b.destroyed);
        }

        /// <summary>Sends OnApplicationPause(pause) to every live behaviour, as the player does when the app leaves or returns.</summary>
        public static void ApplicationPause(bool pause)
        {
            foreach (var mb in behaviours.ToList())
            {
                if (!mb.destroyed && mb.awoken) Invoke(mb, "OnApplicationPause", pause, out _);
            }
        }

        /// <summary>Destroys every object and forgets every coroutine; time restarts at zero.</summary>
        public static void Reset()
        {
            SceneManager.UnloadAll();
            foreach (var mb in behaviours.ToList()) mb.destroyed = true;
            behaviours.Clear();
            enginecomponents.Clear();
            pendingawake.Clear();
            coroutines.Clear();
            loading = 0;
            Time.time = 0f;
            Time.frameCount = 0;
            levelloadtime = 0f;
            Input.SetPointer(Vector3.zero, false);
            PlayerPrefs.DeleteAll();
        }

        internal static SceneData SceneForNewObjects()
        {
            return SceneManager.loadingscene ?? SceneManager.ActiveData();
        }

        internal static void ComponentAdded(Component c)
        {
            if (c is MonoBehaviour mb)
            {
                behaviours.Add(mb);
                if (loading > 0) pendingawake.Add(mb);
                else if (mb.gameObject.activeInHierarchy) Awake(mb);
            }
            else
            {
                if (c is Animator || c is ParticleSystem) enginecomponents.Add(c);
                if (loading == 0 && c.gameObject.activeInHierarchy) c.OnActivated();
            }
        }

        internal static void EndLoading()
        {
            if (--loading > 0) return;
            var list = pendingawake.ToList();
            pendingawake.Clear();
            foreach (var mb in list)
            {
                if (!mb.destroyed && !mb.awoken && mb.gameObject.activeInHierarchy) Awake(mb);
            }
            foreach (var c in enginecomponents.ToList())
            {
                if (!c.destroyed && c.gameObject.activeInHierarchy && c is Behaviour b && b.enabled) c.OnActivated();
            }
        }

        private static void Awake(MonoBehaviour mb)
        {
            mb.awoken = true;
            Invoke(mb, "Awake", null, out _);
            if (mb.enabled && !mb.destroyed && mb.gameObject.activeInHierarchy) Invoke(mb, "OnEnable", null, out _);
        }

        internal static void ActivationChanged(GameObject go, bool wasactive)
        {
            bool now = go.activeInHierarchy;
            if (now == wasactive || loading > 0) return;
            var list = new List<GameObject>();
            Gather(go, list);
            foreach (var g in list)
            {
                foreach (var c in g.components.ToList())
                {
                    if (c.destroyed) continue;
                    if (c is MonoBehaviour mb)
                    {
                        if (now)
                        {
                            if (!mb.awoken) Awake(mb);
                            else if (mb.enabled) Invoke(mb, "OnEnable", null, out _);
                        }
                        else
                        {
                            if (mb.awoken && mb.enabled) Invoke(mb, "OnDisable", null, out _);
                            StopCoroutine(mb, null);
                        }
                    }
                    else if (now) c.OnActivated();
                }
            }
        }

        private static void Gather(GameObject go, List<GameObject> list)
        {
            if (!go.activeSelf && list.Count > 0) return;
            list.Add(go);
            foreach (var child in go.transform.children.ToList()) Gather(child.gameObject, list);
        }

        /// <summary>Calls a message method by name (any visibility, most derived first); false if the type has none.</summary>
        internal static bool Message(MonoBehaviour mb, string name, object arg = null)
        {
            Invoke(mb, name, arg, out bool found);
            return found;
        }

        private static object Invoke(MonoBehaviour mb, string name, object arg, out bool found)
        {
            var method = Find(mb.GetType(), name, 0) ?? Find(mb.GetType(), name, 1);
            found = method != null;
            if (method == null) return null;
            try
            {
                return method.Invoke(mb, method.GetParameters().Length == 0 ? null : new[] { arg });
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
                return null;
            }
        }

        private static MethodInfo Find(Type type, string name, int parameters)
        {
            var key = (type, name, parameters);
            if (methods.TryGetValue(key, out var cached)) return cached;
            MethodInfo found = null;
            for (var t = type; t != null && found == null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(m => m.Name == name && m.GetParameters().Length == parameters && !m.IsGenericMethod);
            }
            methods[key] = found;
            return found;
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var c = new Coroutine { owner = owner, root = routine };
            c.stack.Push(routine);
            coroutines.Add(c);
            Step(c);
            return c;
        }

        internal static void StopCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            foreach (var c in coroutines.ToList())
            {
                if (c.owner != owner) continue;
                if (routine == null || c.root == routine) Finish(c, false);
            }
        }

        private static void Finish(Coroutine c, bool resumewaiters)
        {
            c.done = true;
            coroutines.Remove(c);
            var waiters = c.waiters.ToList();
            c.waiters.Clear();
            if (!resumewaiters) return;
            foreach (var w in waiters)
            {
                if (!w.done && w.waitingon == c) Step(w);
            }
        }

        private static void Step(Coroutine c)
        {
            c.waitframe = -1;
            c.waituntil = -1f;
            c.waitingon = null;
            c.waitop = null;
            while (!c.done)
            {
                var top = c.stack.Peek();
                bool more;
                try
                {
                    more = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    Finish(c, false);
                    return;
                }
                if (c.done) return;
                if (!more)
                {
                    c.stack.Pop();
                    if (c.stack.Count == 0)
                    {
                        Finish(c, true);
                        return;
                    }
                    continue;
                }
                switch (top.Current)
                {
                    case null:
                        c.waitframe = Time.frameCount;
                        return;
                    case WaitForSeconds w:
                        c.waituntil = Time.time + w.seconds;
                        if (w.seconds <= 0f) c.waitframe = Time.frameCount;
                        return;
                    case Coroutine other:
                        if (other.done) continue;
                        c.waitingon = other;
                        other.waiters.Add(c);
                        return;
                    case AsyncOperation op:
                        if (op.isDone) continue;
                        c.waitop = op;
                        return;
                    case IEnumerator inner:
                        c.stack.Push(inner);
                        continue;
                    default:
                        c.waitframe = Time.frameCount;
                        return;
                }
            }
        }
    }
}
