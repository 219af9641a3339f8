// Stand-in for Unity's coroutines and yield instructions: WaitForSeconds(Realtime), WaitForEndOfFrame, WaitUntil/While,
// nested IEnumerator/Coroutine, AsyncOperation and CustomYieldInstruction.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal enum Phase { Update, EndOfFrame }
        internal readonly MonoBehaviour owner;
        internal readonly IEnumerator root;
        internal readonly string methodName;
        internal readonly int startFrame;
        readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        object waitingOn;
        internal bool done;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            this.owner = owner; root = routine; this.methodName = methodName;
            startFrame = StandIn.FrameCount;
            stack.Push(routine);
        }

        internal void Stop() { done = true; StandIn.Forget(this); }

        bool Waiting(Phase phase)
        {
            switch (waitingOn)
            {
                case null: return phase != Phase.Update;
                case WaitForEndOfFrame _: return phase != Phase.EndOfFrame;
                case WaitForSeconds w: return phase != Phase.Update || Time.time < w.until;
                case Coroutine c: return phase != Phase.Update || !c.done;
                case AsyncOperation a: return phase != Phase.Update || !a.isDone;
                case CustomYieldInstruction y: return phase != Phase.Update || y.keepWaiting;
                case ConditionYield c: return phase != Phase.Update || !c.done();
                // WaitForFixedUpdate, like any other yielded object not matched above, resumes on
                // the next Update here; Unity resumes a WaitForFixedUpdate after the next physics
                // step.
                default: return phase != Phase.Update;
            }
        }

        internal void Step(Phase phase)
        {
            if (done) return;
            if (Waiting(phase)) return;
            waitingOn = null;
            while (!done)
            {
                if (owner == null || !owner.gameObject.activeInHierarchy) { Stop(); return; }
                var top = stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); Stop(); return; }
                if (done) return;
                if (!more)
                {
                    stack.Pop();
                    if (stack.Count == 0) { done = true; StandIn.Forget(this); return; }
                    continue;
                }
                var y = top.Current;
                if (y is IEnumerator nested && !(y is CustomYieldInstruction)) { stack.Push(nested); continue; }
                if (y is WaitForSeconds w) w.until = Time.time + w.seconds;
                waitingOn = y;
                return;
            }
        }
    }

    /// <summary>Stand-in only: a yield instruction of another library that waits for a condition.</summary>
    internal sealed class ConditionYield : YieldInstruction
    {
        internal readonly Func<bool> done;
        internal ConditionYield(Func<bool> done) { this.done = done; }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        internal float until;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }
    public sealed class WaitForEndOfFrame : YieldInstruction { }
    public sealed class WaitForFixedUpdate : YieldInstruction { }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public virtual void Reset() { }
    }
    public sealed class WaitForSecondsRealtime : CustomYieldInstruction
    {
        readonly float until;
        public float waitTime { get; set; }
        /// <summary>
        /// The end time is fixed here at construction, so a later change to waitTime has no effect
        /// and a reused instance does not wait again; Unity starts the timer from waitTime when
        /// keepWaiting is first read and resets it once the wait ends.
        /// </summary>
        public WaitForSecondsRealtime(float time) { waitTime = time; until = Time.realtimeSinceStartup + time; }
        public override bool keepWaiting => Time.realtimeSinceStartup < until;
    }
    public sealed class WaitUntil : CustomYieldInstruction
    {
        readonly Func<bool> predicate;
        public WaitUntil(Func<bool> predicate) { this.predicate = predicate; }
        public override bool keepWaiting => !predicate();
    }
    public sealed class WaitWhile : CustomYieldInstruction
    {
        readonly Func<bool> predicate;
        public WaitWhile(Func<bool> predicate) { this.predicate = predicate; }
        public override bool keepWaiting => predicate();
    }

    public class AsyncOperation : YieldInstruction
    {
        bool isDoneFlag;
        public bool isDone => isDoneFlag;
        /// <summary>
        /// Only 0 or 1 in this stub; Unity reports values in between while the operation runs.
        /// </summary>
        public float progress => isDoneFlag ? 1f : 0f;
        public int priority;
        public event Action<AsyncOperation> completed;
        protected internal void Complete()
        {
            if (isDoneFlag) return;
            isDoneFlag = true;
            completed?.Invoke(this);
        }
        /// <summary>Lets code await an operation; the continuation runs on the frame loop.</summary>
        public System.Runtime.CompilerServices.TaskAwaiter GetAwaiter()
        {
            var tcs = new System.Threading.Tasks.TaskCompletionSource<bool>();
            if (isDoneFlag) tcs.SetResult(true); else completed += _ => tcs.TrySetResult(true);
            return ((System.Threading.Tasks.Task)tcs.Task).GetAwaiter();
        }
    }
}
