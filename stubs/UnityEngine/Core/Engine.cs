// The frame loop that Unity's player runs (the only non-Unity API in the stand-ins): step, keys, reset, pause.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static partial class Engine
    {
        internal static readonly List<Transform> roots = new List<Transform>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<(MonoBehaviour mb, string method, double at)> invokes = new List<(MonoBehaviour, string, double)>();
        static readonly List<Object> destroyQueue = new List<Object>();
        static readonly Dictionary<(Type, string, int), MethodInfo> methods = new Dictionary<(Type, string, int), MethodInfo>();

        // Per-frame callbacks of other stand-ins (scaled dt, unscaled dt); they survive Reset.
        public static readonly List<Action<float, float>> Tickers = new List<Action<float, float>>();
        // Called by Reset after the world is emptied; they survive Reset.
        public static readonly List<Action> Resetters = new List<Action>();

        // Every live GameObject (active or not), depth first in hierarchy order.
        public static IEnumerable<GameObject> AllObjects
        {
            get
            {
                var list = new List<GameObject>();
                void Walk(Transform t) { list.Add(t.gameObject); foreach (var c in t.children) Walk(c); }
                foreach (var r in roots) Walk(r);
                return list;
            }
        }

        public static void PressKey(KeyCode key) => Input.pressed.Add(key);

        public static void Step(float dt)
        {
            Time.frameCount++;
            Time.deltaTime = dt * Time.timeScale;
            Time.timeD += Time.deltaTime;
            Input.down.Clear();
            Input.down.UnionWith(Input.pressed);
            Input.pressed.Clear();

            StepTriggers();
            for (var pending = true; pending;)
            {
                pending = false;
                foreach (var m in behaviours.ToArray())
                    if (m.onEnabled && !m.started && !m.destroyed)
                    {
                        m.started = pending = true;
                        Send(m, "Start");
                    }
            }
            ForStarted("Update");

            foreach (var c in coroutines.ToArray())
                if (!c.done && Ready(c))
                {
                    c.waitFor = null;
                    Advance(c);
                }
            coroutines.RemoveAll(c => c.done);

            var due = invokes.Where(i => i.at <= Time.timeD + 1e-5).OrderBy(i => i.at).ToList();
            invokes.RemoveAll(due.Contains);
            foreach (var i in due)
                if (!i.mb.destroyed) Send(i.mb, i.method);

            foreach (var t in Tickers.ToArray())
                Try(() => t(Time.deltaTime, dt));
            ForStarted("LateUpdate");

            while (destroyQueue.Count > 0)
            {
                var list = destroyQueue.ToArray();
                destroyQueue.Clear();
                foreach (var o in list) DestroyNow(o);
            }
        }

        static void ForStarted(string message)
        {
            foreach (var m in behaviours.ToArray())
                if (m.onEnabled && m.started && !m.destroyed) Send(m, message);
        }

        public static void ApplicationPause(bool paused)
        {
            foreach (var m in behaviours.ToArray())
                if (m.awoken && !m.destroyed && m.gameObject.activeInHierarchy) Send(m, "OnApplicationPause", paused);
        }

        public static void Reset()
        {
            foreach (var r in roots.ToArray()) DestroyNow(r.gameObject);
            roots.Clear(); behaviours.Clear(); coroutines.Clear(); invokes.Clear(); destroyQueue.Clear(); overlaps.Clear();
            Input.pressed.Clear(); Input.down.Clear();
            Time.timeD = 0;
            Time.deltaTime = 0;
            Time.frameCount = 0;
            Time.timeScale = 1;
            foreach (var r in Resetters.ToArray()) Try(r);
        }

        // Calls a Unity message (any visibility, anywhere up the class chain); IEnumerator results run as coroutines.
        internal static bool Send(MonoBehaviour mb, string name, params object[] args)
        {
            var key = (mb.GetType(), name, args.Length);
            if (!methods.TryGetValue(key, out var m))
            {
                for (var t = mb.GetType(); m == null && t != typeof(MonoBehaviour); t = t.BaseType)
                    m = t.GetMethods(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                        .FirstOrDefault(x => x.Name == name && x.GetParameters().Length == args.Length);
                methods[key] = m;
            }
            if (m == null) return false;
            Try(() =>
            {
                var r = m.Invoke(mb, args);
                // Here, any message that returns IEnumerator runs as a coroutine; Unity accepts
                // that for messages such as Start, but reports a script error for Awake and
                // Update.
                if (r is IEnumerator e) mb.StartCoroutine(e);
            });
            return true;
        }

        static void Try(Action a)
        {
            try { a(); }
            catch (Exception e)
            {
                // Exceptions thrown by messages, tickers and keepWaiting checks only reach
                // standard error; Unity logs exceptions through Debug.LogException, which also
                // raises logMessageReceived.
                Console.Error.WriteLine(e is TargetInvocationException && e.InnerException != null ? e.InnerException : e);
            }
        }

        internal static void Refresh(GameObject go)
        {
            if (go.destroyed) return;
            foreach (var c in go.components.ToArray())
                if (c is MonoBehaviour m) RefreshBehaviour(m);
            foreach (var ch in go.transform.children.ToArray()) Refresh(ch.gameObject);
        }

        // Runs Awake (first activation), OnEnable/OnDisable (state change); deactivation stops coroutines.
        internal static void RefreshBehaviour(MonoBehaviour m)
        {
            var go = m.gameObject;
            if (m.destroyed) return;
            if (!m.awoken && go.activeInHierarchy)
            {
                m.awoken = true;
                Send(m, "Awake");
            }
            var on = !m.destroyed && m.enabled0 && go.activeInHierarchy;
            if (on != m.onEnabled)
            {
                m.onEnabled = on;
                Send(m, on ? "OnEnable" : "OnDisable");
            }
            if (!go.activeInHierarchy) m.StopAllCoroutines();
        }

        internal static void Advance(Coroutine c)
        {
            while (!c.done)
            {
                var e = c.stack.Peek();
                bool more = false;
                Exception error = null;
                try { more = e.MoveNext(); }
                catch (Exception ex) { error = ex; }
                if (error != null)
                {
                    // The exception bypasses Debug and logMessageReceived; Unity logs it as an
                    // exception through its console log.
                    Console.Error.WriteLine(error);
                    c.done = true;
                }
                else if (!more)
                {
                    c.stack.Pop();
                    c.done = c.done || c.stack.Count == 0;
                }
                else if (e.Current is IEnumerator inner)
                    c.stack.Push(inner);
                else
                {
                    c.waitFor = e.Current;
                    c.yieldFrame = Time.frameCount;
                    if (e.Current is WaitForSeconds w) c.resumeAt = Time.timeD + w.seconds;
                    return;
                }
            }
        }

        static bool Ready(Coroutine c)
        {
            if (c.owner.destroyed) c.done = true;
            if (c.done || c.yieldFrame >= Time.frameCount) return false;
            switch (c.waitFor)
            {
                case WaitForSeconds _: return Time.timeD + 1e-5 >= c.resumeAt;
                case Coroutine k: return k.done;
                case CustomYieldInstruction y:
                    var wait = true;
                    Try(() => wait = y.keepWaiting);
                    return !wait;
                default: return true;
            }
        }

        internal static void DestroyLater(Object o)
        {
            if (o != null) destroyQueue.Add(o);
        }

        internal static void DestroyNow(Object o)
        {
            // Transforms are skipped silently; Unity also refuses to destroy a Transform, but it
            // logs an error saying so.
            if (o == null || o is Transform) return;
            if (o is GameObject g)
            {
                Teardown(g);
                g.transform.Siblings.Remove(g.transform);
            }
            else if (o is Component c)
            {
                TeardownComponent(c);
                c.gameObject.components.Remove(c);
            }
            else o.destroyed = true;
        }

        static void Teardown(GameObject g)
        {
            foreach (var c in g.components.ToArray()) TeardownComponent(c);
            foreach (var ch in g.transform.children.ToArray()) Teardown(ch.gameObject);
            g.destroyed = true;
        }

        static void TeardownComponent(Component c)
        {
            if (c is MonoBehaviour m)
            {
                if (m.onEnabled)
                {
                    m.onEnabled = false;
                    Send(m, "OnDisable");
                }
                if (m.awoken) Send(m, "OnDestroy");
                behaviours.Remove(m);
            }
            c.destroyed = true;
        }
    }
}
