// Stand-in only (not a Unity API): the engine's bookkeeping and frame loop that the start program and the tests drive.
// It calls the MonoBehaviour messages by name as Unity does, runs coroutines, Invoke, deferred Destroy, scene loads and
// async continuations on the loop thread, and resets everything between tests.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class StandIn
    {
        internal sealed class Invocation
        {
            public readonly string method; public float due; public readonly float repeat;
            public Invocation(string method, float due, float repeat) { this.method = method; this.due = due; this.repeat = repeat; }
        }

        sealed class State
        {
            public readonly List<GameObject> objects = new List<GameObject>();
            public readonly HashSet<Behaviour> awoken = new HashSet<Behaviour>();
            public readonly HashSet<Behaviour> started = new HashSet<Behaviour>();
            public readonly List<Behaviour> startQueue = new List<Behaviour>();
            public readonly List<Object> destroyQueue = new List<Object>();
            public readonly List<(Object obj, float due)> timedDestroys = new List<(Object, float)>();
            public readonly List<Coroutine> coroutines = new List<Coroutine>();
        }

        static State state = new State();
        internal static bool creatingAssets;
        /// <summary>Frames stepped so far; the frame limit of the start program compares against it.</summary>
        public static int FrameCount { get; private set; }
        public static float FrameDeltaTime = 1f / 60f;
        public static bool QuitRequested { get; internal set; }
        /// <summary>Per-frame hooks of other stand-in libraries (tweens, physics) and their resets.</summary>
        public static event Action OnFrame;
        public static event Action OnReset;
        public static readonly List<string> OpenedUrls = new List<string>();
        public static readonly List<string> Log = new List<string>();
        /// <summary>Names of the audio clips played since the last reset.</summary>
        public static readonly List<string> PlayedAudio = new List<string>();
        internal static readonly LoopContext Context = new LoopContext();

        internal static bool InLateUpdate;

        /// <summary>Builds a prefab (an asset): its objects get no lifecycle calls and live outside the scene until instantiated.</summary>
        public static GameObject Prefab(string name, Action<GameObject> build = null)
        {
            bool was = creatingAssets;
            creatingAssets = true;
            try { var go = new GameObject(name); build?.Invoke(go); return go; }
            finally { creatingAssets = was; }
        }

        // ---------------------------------------------------------------- registry
        internal static void Register(GameObject go) => state.objects.Add(go);
        internal static void Unregister(GameObject go) => state.objects.Remove(go);
        internal static IEnumerable<GameObject> LiveGameObjects() => state.objects.Where(g => !g.destroyed && !g.isAsset).ToArray();
        internal static int RootIndex(GameObject go) => LiveGameObjects().Where(g => g.transform.parent == null).ToList().IndexOf(go);
        internal static IEnumerable<Object> FindAll(Type type, bool includeInactive)
        {
            foreach (var go in LiveGameObjects())
            {
                if (!includeInactive && !go.activeInHierarchy) continue;
                if (type.IsInstanceOfType(go)) yield return go;
                foreach (var c in go.components.ToArray())
                    if (type.IsInstanceOfType(c) && !c.destroyed) yield return c;
            }
        }
        internal static IEnumerable<GameObject> RootsOfScene(string sceneName)
            => LiveGameObjects().Where(g => g.transform.parent == null && !g.dontDestroyOnLoad && g.sceneName == sceneName);

        // ---------------------------------------------------------------- lifecycle
        static readonly Dictionary<(Type, string), MethodInfo> methodCache = new Dictionary<(Type, string), MethodInfo>();
        static MethodInfo FindMethod(Type type, string name)
        {
            if (methodCache.TryGetValue((type, name), out var m)) return m;
            for (var t = type; t != null && t != typeof(MonoBehaviour) && m == null; t = t.BaseType)
                m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .Where(x => x.Name == name && x.GetParameters().Length <= 1).OrderBy(x => x.GetParameters().Length).FirstOrDefault();
            return methodCache[(type, name)] = m;
        }
        internal static object CallByName(Object target, string name, object arg = null)
        {
            var m = FindMethod(target.GetType(), name);
            if (m == null) return null;
            var ps = m.GetParameters();
            try { return m.Invoke(target, ps.Length == 0 ? null : new[] { arg ?? (ps[0].HasDefaultValue ? ps[0].DefaultValue : null) }); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); return null; }
        }
        internal static object CallByNameAny(object target, string name)
        {
            var m = target.GetType().GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
            return m?.Invoke(target, null);
        }
        /// <summary>Registers an object (a prefab or asset) that Resources.Load finds under the path.</summary>
        public static void AddResource(string path, Object obj) => Resources.Add(path, obj);
        static void Message(Behaviour b, string name)
        {
            if (b is MonoBehaviour) CallByName(b, name);
        }

        internal static void Awaken(Component c)
        {
            if (!(c is Behaviour b) || state.awoken.Contains(b) || c.destroyed) return;
            state.awoken.Add(b);
            Message(b, "Awake");
            if (b.enabledFlag && b.gameObject.activeInHierarchy && !b.destroyed) Enable(b);
        }
        static void Enable(Behaviour b)
        {
            Message(b, "OnEnable");
            if (!state.started.Contains(b) && !state.startQueue.Contains(b)) state.startQueue.Add(b);
        }
        static void Disable(Behaviour b)
        {
            Message(b, "OnDisable");
        }
        internal static void ActivationChanged(GameObject go, bool active)
        {
            if (go.isAsset) return;
            var all = new List<Component>();
            Collect(go.transform, all);
            if (active)
            {
                foreach (var c in all.OfType<Behaviour>().Where(b => !state.awoken.Contains(b)).ToArray())
                    if (c.gameObject.activeInHierarchy) { state.awoken.Add(c); Message(c, "Awake"); }
                foreach (var b in all.OfType<Behaviour>())
                    if (b.enabledFlag && b.gameObject.activeInHierarchy && !b.destroyed) Enable(b);
            }
            else
            {
                foreach (var b in all.OfType<Behaviour>())
                {
                    if (b.enabledFlag && state.awoken.Contains(b)) Disable(b);
                    if (b is MonoBehaviour mb) mb.StopAllCoroutines();
                }
            }
        }
        static void Collect(Transform t, List<Component> into)
        {
            if (!t.gameObject.activeSelfFlag && into.Count > 0) return;
            into.AddRange(t.gameObject.components);
            foreach (var c in t.children.ToArray()) if (c.gameObject.activeSelfFlag) Collect(c, into);
        }
        internal static void EnabledChanged(Behaviour b, bool value)
        {
            if (b.gameObject == null || !b.gameObject.activeInHierarchy || b.gameObject.isAsset) return;
            if (!state.awoken.Contains(b)) { if (value) Awaken(b); return; }
            if (value) Enable(b); else Disable(b);
        }
        internal static void DestroyComponent(Component c, bool wasActive)
        {
            if (c.destroyed) return;
            if (c is Behaviour b && state.awoken.Contains(b))
            {
                if (wasActive && b.enabledFlag) Disable(b);
                if (b is MonoBehaviour mb) { mb.StopAllCoroutines(); mb.CancelInvoke(); }
                Message(b, "OnDestroy");
                state.awoken.Remove(b);
            }
            c.destroyed = true;
            c.gameObject?.components.Remove(c);
        }

        // ---------------------------------------------------------------- destroy
        internal static void QueueDestroy(Object o) { if (!state.destroyQueue.Contains(o)) state.destroyQueue.Add(o); }
        internal static void DestroyAfter(Object o, float t) => state.timedDestroys.Add((o, Time.time + t));
        static void DestroyObject(Object o)
        {
            if (o == null) return;
            if (o is GameObject go) go.DestroyNow();
            else if (o is Transform) Debug.LogError("Destroying the transform component is not allowed.");
            else if (o is Component c) DestroyComponent(c, c.gameObject.activeInHierarchy);
            else o.DestroyNow();
        }

        // ---------------------------------------------------------------- coroutines
        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            if (routine == null) throw new ArgumentNullException(nameof(routine));
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError($"Coroutine couldn't be started because the game object '{owner.name}' is inactive!");
                return null;
            }
            var co = new Coroutine(owner, routine, methodName);
            owner.coroutines.Add(co);
            state.coroutines.Add(co);
            co.Step(Coroutine.Phase.Update);
            return co;
        }
        internal static void Forget(Coroutine co) { state.coroutines.Remove(co); co.owner.coroutines.Remove(co); }
        static void RunCoroutines(Coroutine.Phase phase)
        {
            foreach (var co in state.coroutines.ToArray())
                if (!co.done && (co.startFrame != FrameCount || phase == Coroutine.Phase.EndOfFrame)) co.Step(phase);
        }

        // ---------------------------------------------------------------- frame loop
        /// <summary>Steps one frame: FixedUpdate, Start, Update, coroutines, Invoke, tweens, LateUpdate, end of frame, destroys, scene loads.</summary>
        public static void Step()
        {
            SynchronizationContext.SetSynchronizationContext(Context);
            FrameCount++;
            // On each step the clock moves by FrameDeltaTime rather than by measured real time as
            // in Unity, so elapsed time depends only on how many steps have run.
            Time.Advance(FrameDeltaTime);
            Context.Drain();
            // FixedUpdate runs exactly once per step, whatever the frame time. Unity runs it zero
            // or more times per frame to keep pace with Time.fixedDeltaTime.
            ForEachBehaviour(b => Message(b, "FixedUpdate"));
            RunStarts();
            ForEachBehaviour(b => Message(b, "Update"));
            RunCoroutines(Coroutine.Phase.Update);
            RunInvocations();
            OnFrame?.Invoke();
            InLateUpdate = true;
            ForEachBehaviour(b => Message(b, "LateUpdate"));
            InLateUpdate = false;
            RunCoroutines(Coroutine.Phase.EndOfFrame);
            foreach (var (o, due) in state.timedDestroys.ToArray())
                if (Time.time >= due) { state.timedDestroys.Remove((o, due)); QueueDestroy(o); }
            foreach (var o in state.destroyQueue.ToArray()) DestroyObject(o);
            state.destroyQueue.Clear();
            SceneManager.ProcessPendingLoads();
            Input.EndFrame();
            Context.Drain();
        }
        public static void Frames(int count) { for (int i = 0; i < count; i++) Step(); }
        public static void Seconds(float seconds) { float end = Time.time + seconds; while (Time.time < end - 1e-5f) Step(); }
        /// <summary>Steps until the condition holds; false if it still fails after maxFrames.</summary>
        public static bool Until(Func<bool> condition, int maxFrames = 10000)
        {
            for (int i = 0; i < maxFrames; i++) { if (condition()) return true; Step(); }
            return condition();
        }
        static void RunStarts()
        {
            while (state.startQueue.Count > 0)
            {
                var batch = state.startQueue.ToArray();
                state.startQueue.Clear();
                foreach (var b in batch)
                {
                    if (b.destroyed || state.started.Contains(b)) continue;
                    if (!b.isActiveAndEnabled) { continue; }
                    state.started.Add(b);
                    if (b is MonoBehaviour mb)
                    {
                        var r = CallByName(mb, "Start");
                        if (r is IEnumerator e && mb.gameObject.activeInHierarchy) StartCoroutine(mb, e, null);
                    }
                }
            }
        }
        static void ForEachBehaviour(Action<Behaviour> act)
        {
            foreach (var go in LiveGameObjects())
                foreach (var c in go.components.ToArray())
                    if (c is Behaviour b && !b.destroyed && state.started.Contains(b) && b.isActiveAndEnabled) act(b);
        }
        static void RunInvocations()
        {
            foreach (var mb in LiveGameObjects().SelectMany(g => g.components.OfType<MonoBehaviour>()).Where(m => m.invocations.Count > 0).ToArray())
                foreach (var inv in mb.invocations.ToArray())
                {
                    // As in Unity, a pending Invoke still fires while its object is inactive; only CancelInvoke or destroy stop it.
                    if (Time.time < inv.due) continue;
                    if (inv.repeat > 0) inv.due += inv.repeat; else mb.invocations.Remove(inv);
                    CallByName(mb, inv.method);
                }
        }

        /// <summary>Calls the MonoBehaviour message on every live behaviour, as the engine does for pause and quit.</summary>
        public static void Broadcast(string message, object arg = null)
        {
            foreach (var go in LiveGameObjects())
                foreach (var c in go.components.OfType<MonoBehaviour>().ToArray())
                    if (state.awoken.Contains(c)) CallByName(c, message, arg);
        }

        /// <summary>Runs the [RuntimeInitializeOnLoadMethod] methods of the assembly for one load type, as the player does.</summary>
        public static void RunRuntimeInitializers(Assembly assembly, RuntimeInitializeLoadType when)
        {
            foreach (var t in assembly.GetTypes())
                foreach (var m in t.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
                {
                    var a = m.GetCustomAttribute<RuntimeInitializeOnLoadMethodAttribute>();
                    if (a == null || a.loadType != when) continue;
                    Debug.Log($"[Player] {when}: {t.Name}.{m.Name}()");
                    try { m.Invoke(null, null); }
                    catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
                }
        }

        /// <summary>Forgets every object, scene, pref, tween and timer: a fresh engine for the next test.</summary>
        public static void Reset()
        {
            foreach (var go in state.objects) { go.destroyed = true; foreach (var c in go.components) c.destroyed = true; }
            state = new State();
            FrameCount = 0;
            FrameDeltaTime = 1f / 60f;
            QuitRequested = false;
            OpenedUrls.Clear();
            Log.Clear();
            PlayedAudio.Clear();
            Time.ResetClock();
            Input.ResetAll();
            PlayerPrefs.ResetMemory();
            Resources.ResetRegistry();
            SceneManager.ResetScenes();
            Screen.ResetScreen();
            Context.Clear();
            OnReset?.Invoke();
        }

        /// <summary>Runs posted continuations (async/await) on the loop thread, as Unity's synchronization context does.</summary>
        internal sealed class LoopContext : SynchronizationContext
        {
            readonly Queue<(SendOrPostCallback, object)> queue = new Queue<(SendOrPostCallback, object)>();
            public override void Post(SendOrPostCallback d, object s) { lock (queue) queue.Enqueue((d, s)); }
            /// <summary>
            /// Send runs the callback at once on whichever thread calls it. From another thread,
            /// Unity's context instead queues the callback for the main thread and waits for it.
            /// </summary>
            public override void Send(SendOrPostCallback d, object s) => d(s);
            public override SynchronizationContext CreateCopy() => this;
            public void Drain()
            {
                for (int n = 0; n < 10000; n++)
                {
                    (SendOrPostCallback d, object s) item;
                    lock (queue) { if (queue.Count == 0) return; item = queue.Dequeue(); }
                    item.d(item.s);
                }
            }
            public void Clear() { lock (queue) queue.Clear(); }
        }
    }
}
