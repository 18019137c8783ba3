// Stand-in for UnityEngine's Component, Behaviour, MonoBehaviour (messages, coroutines, Invoke) and yield instructions.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public bool CompareTag(string t) => gameObject.CompareTag(t);
        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public T GetComponentInChildren<T>(bool includeInactive = false) => gameObject.GetComponentInChildren<T>(includeInactive);
        public void SendMessage(string methodName) => gameObject.SendMessage(methodName);
    }

    public class Behaviour : Component
    {
        internal bool enabled0 = true;

        public bool enabled
        {
            get => enabled0;
            set
            {
                if (enabled0 == value) return;
                enabled0 = value;
                if (this is MonoBehaviour m) Engine.RefreshBehaviour(m);
            }
        }

    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, onEnabled, started;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (!gameObject.activeInHierarchy)
            {
                // This message goes straight to standard error, so logMessageReceived never sees
                // it; Unity reports it as an error through its log.
                Console.Error.WriteLine($"Coroutine couldn't be started because the game object '{name}' is inactive!");
                return null;
            }
            var c = new Coroutine { owner = this };
            c.stack.Push(routine);
            Engine.coroutines.Add(c);
            Engine.Advance(c);
            return c;
        }

        public void StopCoroutine(Coroutine c)
        {
            if (c != null) c.done = true;
        }

        public void StopAllCoroutines()
        {
            foreach (var c in Engine.coroutines)
                if (c.owner == (object)this) c.done = true;
        }

        public void Invoke(string methodName, float time) => Engine.invokes.Add((this, methodName, Time.timeD + time));
        public void CancelInvoke(string methodName) => Engine.invokes.RemoveAll(i => i.mb == this && i.method == methodName);
    }

    public class YieldInstruction
    {
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    /// <summary>
    /// Unity's CustomYieldInstruction is an IEnumerator; this one is not, so the frame loop polls
    /// keepWaiting itself.
    /// </summary>
    public abstract class CustomYieldInstruction
    {
        public abstract bool keepWaiting { get; }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal object waitFor;
        internal double resumeAt;
        internal int yieldFrame;
        internal bool done;
    }
}
