// Stand-in for UnityEngine.MonoBehaviour and its coroutines/yield instructions (the engine is not
// shipped here): Invoke timers and coroutines run on EngineLoop's frame clock.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        internal bool started;
        internal Action updateFn, lateUpdateFn;
        internal bool fnsBound;

        internal void ResetForClone() { started = false; fnsBound = false; updateFn = lateUpdateFn = null; }

        public static void print(object message) => Debug.Log(message);

        public void Invoke(string methodName, float time) => Engine.timers.Add(new Engine.Timer { owner = this, method = methodName, due = Time.time + time, rate = -1f });
        /// <summary>
        /// repeatRate is not checked here, while Unity rejects a repeat rate of 0.00001 or less
        /// with an exception.
        /// </summary>
        public void InvokeRepeating(string methodName, float time, float repeatRate) => Engine.timers.Add(new Engine.Timer { owner = this, method = methodName, due = Time.time + time, rate = repeatRate });
        public void CancelInvoke() { foreach (var t in Engine.timers) if (t.owner == (object)this) t.cancelled = true; }
        public void CancelInvoke(string methodName) { foreach (var t in Engine.timers) if (t.owner == (object)this && t.method == methodName) t.cancelled = true; }
        public bool IsInvoking() => Engine.timers.Any(t => t.owner == (object)this && !t.cancelled);
        public bool IsInvoking(string methodName) => Engine.timers.Any(t => t.owner == (object)this && !t.cancelled && t.method == methodName);

        public Coroutine StartCoroutine(IEnumerator routine) => StartCo(routine, null);
        public Coroutine StartCoroutine(string methodName) => StartCoroutine(methodName, null);
        public Coroutine StartCoroutine(string methodName, object value)
        {
            var m = Engine.FindMethod(GetType(), methodName, value != null ? 1 : 0);
            if (m == null) { Debug.LogError("Coroutine '" + methodName + "' couldn't be started!"); return null; }
            var r = Engine.Invoke(m, this, value != null ? new[] { value } : null) as IEnumerator;
            return r == null ? null : StartCo(r, methodName);
        }
        Coroutine StartCo(IEnumerator routine, string methodName)
        {
            if (routine == null) throw new NullReferenceException("routine is null");
            if (go == null || !go.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            var co = new Coroutine { owner = this, methodName = methodName, root = routine };
            co.stack.Push(routine);
            Engine.coroutines.Add(co);
            Engine.Advance(co);
            return co;
        }
        public void StopCoroutine(IEnumerator routine) { foreach (var c in Engine.coroutines) if (c.owner == this && c.root == routine) c.done = true; }
        public void StopCoroutine(Coroutine routine) { if (routine != null && routine.owner == this) routine.done = true; }
        public void StopCoroutine(string methodName) { foreach (var c in Engine.coroutines) if (c.owner == this && c.methodName == methodName) c.done = true; }
        public void StopAllCoroutines() { foreach (var c in Engine.coroutines) if (c.owner == this) c.done = true; }
    }

    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal string methodName;
        internal IEnumerator root;
        internal readonly Stack<IEnumerator> stack = new();
        internal object waitingFor;
        internal float resumeAt;
        internal int yieldFrame;
        internal bool done;
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }
    public sealed class WaitForEndOfFrame : YieldInstruction { }
    // Done once its scene load has been applied (see SceneManager); progress stops at 0.9 while
    // allowSceneActivation is false, as in Unity.
    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; internal set; }
        public float progress { get; internal set; }
        public bool allowSceneActivation { get; set; } = true;
        internal void Finish() { isDone = true; progress = 1f; }
    }
}
