// Stand-in for Unity's player loop: time, message dispatch, coroutines, destroys and scene loads.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections;
using System.Reflection;

namespace UnityEngine
{
    public static class Time
    {
        internal static double total, level, real, accumulator;
        public static float time => (float)total;
        public static float timeSinceLevelLoad => (float)level;
        public static float realtimeSinceStartup => (float)real;
        public static float deltaTime { get; internal set; }
        public static float unscaledDeltaTime { get; internal set; }
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float timeScale { get; set; } = 1;
    }

    // Stub extra: drives the game the way Unity's player loop does (the host calls RunFrame once a frame).
    public static class EngineLoop
    {
        internal const int Awake = 0, OnEnable = 1, Start = 2, FixedUpdate = 3, Update = 4, OnDisable = 5, OnTriggerEnter2D = 6, OnTriggerExit2D = 7;
        /// <summary>
        /// Only these eight messages are ever looked up and sent. LateUpdate, OnDestroy,
        /// OnTriggerStay2D, collision messages and other Unity messages declared on scripts never
        /// run here.
        /// </summary>
        static readonly (string name, int args)[] names = { ("Awake", 0), ("OnEnable", 0), ("Start", 0), ("FixedUpdate", 0), ("Update", 0), ("OnDisable", 0), ("OnTriggerEnter2D", 1), ("OnTriggerExit2D", 1) };
        static readonly Dictionary<Type, MethodInfo[]> cache = new Dictionary<Type, MethodInfo[]>();

        internal static List<GameObject> objects = new List<GameObject>();
        internal static List<Component> comps = new List<Component>(), starts = new List<Component>();
        internal static List<Collider2D> colliders = new List<Collider2D>();
        internal static List<Coroutine> routines = new List<Coroutine>();
        internal static List<(Object obj, float due)> destroys = new List<(Object, float)>();
        static List<(Collider2D, Collider2D)> touching = new List<(Collider2D, Collider2D)>();
        static long frame;
        static bool afterFixed;
        internal static string pendingScene;

        public static IEnumerable<GameObject> AllObjects => objects.Where(g => !g.destroyed && !g.transform.root.gameObject.asset).ToList();

        // Each message is found on the most derived class that declares it, whatever its access.
        internal static MethodInfo[] Messages(Type type)
        {
            if (cache.TryGetValue(type, out var found)) return found;
            var ms = new MethodInfo[names.Length];
            for (int i = 0; i < names.Length; i++)
                for (var t = type; t != null && ms[i] == null && t != typeof(Component); t = t.BaseType)
                    ms[i] = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .FirstOrDefault(m => m.Name == names[i].name && m.GetParameters().Length == names[i].args);
            return cache[type] = ms;
        }

        public static void RunFrame()
        {
            frame++;
            afterFixed = false;
            Input.NextFrame();
            // Every frame is exactly 1/60 second scaled by timeScale, unlike Unity, where
            // deltaTime is measured. At timeScale 1 the accumulator gains about 0.0167 a frame, so
            // a 0.02 fixed step runs on five frames of every six.
            Time.unscaledDeltaTime = 1 / 60f;
            Time.real += 1 / 60.0;
            double dt = Time.timeScale / 60.0;
            Time.total += dt;
            Time.level += dt;
            Time.accumulator += dt;
            Time.deltaTime = (float)dt;
            RunStarts();
            while (Time.fixedDeltaTime > 0 && Time.accumulator >= Time.fixedDeltaTime - 1e-9)
            {
                Time.accumulator -= Time.fixedDeltaTime;
                Time.deltaTime = Time.fixedDeltaTime;
                RunStarts();
                Dispatch(FixedUpdate);
                // Coroutines waiting on WaitForFixedUpdate resume here, before this step's trigger
                // messages, whereas Unity sends trigger messages first and resumes these
                // coroutines after.
                foreach (var c in routines.ToArray())
                    if (!c.done && c.fixedWait) Step(c);
                Triggers();
            }
            afterFixed = true;
            Time.deltaTime = (float)dt;
            RunStarts();
            Dispatch(Update);
            foreach (var c in routines.ToArray())
                if (!c.done && !c.fixedWait && c.awaited is null && frame >= c.frame && Time.total + 1e-5 >= c.until) Step(c);
            routines.RemoveAll(c => c.done);
            for (int n = 0; n < 100; n++)
            {
                var due = destroys.Where(d => d.due <= Time.time + 1e-5f).ToList();
                if (due.Count == 0) break;
                destroys.RemoveAll(d => due.Contains(d));
                foreach (var d in due) Kill(d.obj);
            }
            objects.RemoveAll(g => g.destroyed);
            comps.RemoveAll(c => c.destroyed);
            colliders.RemoveAll(c => c.destroyed);
            if (pendingScene != null) SceneManagement.SceneManager.Load();
        }

        public static void Reset()
        {
            // Killed as destroyed objects are, so their OnDisable runs (a dialogue stops, for one).
            foreach (var g in objects.ToArray()) Kill(g);
            objects.Clear(); comps.Clear(); starts.Clear(); colliders.Clear(); routines.Clear(); destroys.Clear(); touching.Clear();
            pendingScene = null;
            SceneManagement.SceneManager.ActiveScene = null;
            Time.total = Time.level = Time.real = Time.accumulator = 0;
            Time.deltaTime = Time.unscaledDeltaTime = 0;
            Time.timeScale = 1;
            Time.fixedDeltaTime = 0.02f;
            frame = 0;
            Input.Clear();
            Application.QuitRequested = false;
        }

        static void RunStarts()
        {
            for (int i = 0; i < starts.Count; i++)
            {
                var c = starts[i];
                if (c.started || !c.live) continue;
                c.started = true;
                c.Send(Start);
            }
            starts.Clear();
        }

        static void Dispatch(int message)
        {
            foreach (var c in comps.ToArray())
                if (c.msgs[message] != null && c.live && c.started) c.Send(message);
        }

        // Runs a coroutine until its next yield; a yielded IEnumerator runs inside it first.
        internal static void Step(Coroutine c)
        {
            c.fixedWait = false;
            c.until = 0;
            c.frame = 0;
            c.awaited = null;
            if (!c.owner || !c.owner.gameObject.activeInHierarchy) { c.done = true; return; }
            while (c.stack.Count > 0)
            {
                var e = c.stack.Peek();
                bool more;
                try { more = e.MoveNext(); }
                catch (Exception ex) { Debug.LogException(ex); break; }
                if (c.done) return;
                if (!more) { c.stack.Pop(); continue; }
                switch (e.Current)
                {
                    case IEnumerator inner: c.stack.Push(inner); continue;
                    case Coroutine other when !other.done: c.awaited = other; other.waiters.Add(c); return;
                    case Coroutine: continue;
                    case WaitForFixedUpdate: c.fixedWait = true; return;
                    case WaitForSeconds w: c.until = Time.total + w.seconds; break;
                }
                c.frame = afterFixed ? frame + 1 : frame;
                return;
            }
            c.done = true;
            c.owner.routines.Remove(c);
            foreach (var w in c.waiters) if (!w.done) Step(w);
        }

        internal static void Kill(Object o)
        {
            if (!o) return;
            if (o is GameObject g)
            {
                g.destroyed = true;
                g.Refresh();
                g.transform.parent_?.children.Remove(g.transform);
                MarkDead(g);
            }
            else if (o is Component c)
            {
                // Destroying a Transform does nothing here, while Unity refuses it with a logged
                // error.
                if (c is Transform) return;
                c.destroyed = true;
                c.Sync();
                c.gameObject.comps.Remove(c);
                (c as MonoBehaviour)?.Halt();
            }
            else o.destroyed = true;
        }

        static void MarkDead(GameObject g)
        {
            g.destroyed = true;
            foreach (var c in g.comps)
            {
                c.destroyed = true;
                c.live = false;
                (c as MonoBehaviour)?.Halt();
            }
            foreach (var t in g.transform.children) MarkDead(t.gameObject);
        }

        // Each fixed step: enter/exit for pairs of live colliders (one a trigger, one with a Rigidbody2D, not both on the same one) that start/stop overlapping.
        static void Triggers()
        {
            var now = new List<(Collider2D, Collider2D)>();
            var live = colliders.Where(c => c.live).ToList();
            for (int i = 0; i < live.Count; i++)
                for (int j = i + 1; j < live.Count; j++)
                {
                    Collider2D a = live[i], b = live[j];
                    if (!(a.isTrigger || b.isTrigger) || a.gameObject == b.gameObject || Physics2D.Ignored(a.gameObject.layer, b.gameObject.layer)) continue;
                    Rigidbody2D ra = a.attachedRigidbody, rb = b.attachedRigidbody;
                    if ((ra || rb) && ra != rb && Physics2D.Overlap(a.Box, b.Box)) now.Add((a, b));
                }
            foreach (var p in now)
                if (!touching.Contains(p)) Tell(p, OnTriggerEnter2D);
            foreach (var p in touching)
                if (!now.Contains(p)) Tell(p, OnTriggerExit2D);
            touching = now;
        }

        static void Tell((Collider2D a, Collider2D b) p, int message)
        {
            // Only live components hear trigger messages here, whereas Unity also sends them to
            // disabled MonoBehaviours.
            foreach (var c in p.a.gameObject.comps.ToArray()) if (c.live) c.Send(message, p.b);
            foreach (var c in p.b.gameObject.comps.ToArray()) if (c.live) c.Send(message, p.a);
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        public static string ActiveScene { get; internal set; }
        public static event Action<string> Loaded;

        /// <summary>
        /// Register has no Unity counterpart: a scene is an action that builds its objects.
        /// LoadScene only stores the name, and RunFrame loads it after that frame's destroys.
        /// </summary>
        public static void Register(string name, Action build) => scenes[name] = build;
        public static void LoadScene(string name) => EngineLoop.pendingScene = name;

        internal static void Load()
        {
            var name = EngineLoop.pendingScene;
            EngineLoop.pendingScene = null;
            if (!scenes.TryGetValue(name, out var build))
            {
                Debug.LogError($"Scene '{name}' couldn't be loaded because it has not been registered.");
                return;
            }
            foreach (var g in EngineLoop.objects.ToArray())
                if (g.transform.parent_ is null && !g.keep) EngineLoop.Kill(g);
            EngineLoop.objects.RemoveAll(g => g.destroyed);
            Time.level = 0;
            ActiveScene = name;
            build();
            Loaded?.Invoke(name);
        }
    }
}
