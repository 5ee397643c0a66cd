// Stand-in for Unity's Component, Behaviour and MonoBehaviour (message lifecycle) and coroutine yields.
using System;
using System.Collections.Generic;
using System.Collections;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Sync drives each component's Awake once and then OnEnable or OnDisable as its active and
    /// enabled state changes, calling methods found by reflection and logging their exceptions
    /// instead of throwing them; each coroutine is a stack of enumerators stepped by EngineLoop,
    /// whose first step runs inside StartCoroutine.
    /// </summary>
    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public override string name { get => gameObject.name; set => gameObject.name = value; }
        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public T[] GetComponents<T>() => gameObject.GetComponents<T>();
        public T GetComponentInChildren<T>() => gameObject.GetComponentInChildren<T>();
        public T GetComponentInParent<T>() => gameObject.GetComponentInParent<T>();

        internal MethodInfo[] msgs;
        internal bool awoken, live, started;
        internal virtual bool On => true;

        // Brings the messages up to date with the object's state: Awake once, then OnEnable/OnDisable.
        internal void Sync()
        {
            if (!awoken && gameObject.activeInHierarchy)
            {
                awoken = true;
                Send(EngineLoop.Awake);
            }
            bool want = !destroyed && On && gameObject.activeInHierarchy;
            if (want == live) return;
            live = want;
            if (!want) Send(EngineLoop.OnDisable);
            else
            {
                Send(EngineLoop.OnEnable);
                if (!started) EngineLoop.starts.Add(this);
            }
        }

        internal void Send(int message, params object[] args)
        {
            var m = msgs[message];
            if (m == null) return;
            try { m.Invoke(this, BindingFlags.DoNotWrapExceptions, null, args, null); }
            catch (Exception e) { Debug.LogException(e); }
        }
    }

    public class Behaviour : Component
    {
        internal bool on = true;
        internal override bool On => on;
        public bool enabled { get => on; set { if (on != value) { on = value; Sync(); } } }
    }

    public class MonoBehaviour : Behaviour
    {
        internal List<Coroutine> routines = new List<Coroutine>();

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (!gameObject.activeInHierarchy)
            {
                Debug.LogError($"Coroutine couldn't be started because the game object '{name}' is inactive!");
                return null;
            }
            var c = new Coroutine { owner = this };
            c.stack.Push(routine);
            routines.Add(c);
            EngineLoop.routines.Add(c);
            EngineLoop.Step(c);
            return c;
        }

        internal void Halt()
        {
            foreach (var c in routines) c.done = true;
            routines.Clear();
        }
    }

    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal bool done, fixedWait;
        internal double until;
        internal long frame;
        internal Coroutine awaited;
        internal List<Coroutine> waiters = new List<Coroutine>();
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float seconds;
        public WaitForSeconds(float seconds) => this.seconds = seconds;
    }

    public sealed class WaitForFixedUpdate : YieldInstruction { }
}
