// Stand-in for Unity's coroutines (yield null, WaitForSeconds in game time, WaitForEndOfFrame,
// nested coroutines) and Invoke/CancelInvoke by method name. Written for this project.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal object waiting;
        internal bool done;
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float seconds;
        internal float until = -1;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    internal static class Scheduler
    {
        static readonly List<Coroutine> running = new List<Coroutine>();
        static readonly List<(MonoBehaviour owner, string method, float time)> invokes = new List<(MonoBehaviour, string, float)>();

        public static void Clear() { running.Clear(); invokes.Clear(); }

        /// <summary>Runs the routine at once up to its first yield, as Unity does. An inactive
        /// object can't start one: that is logged and nothing runs.</summary>
        public static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
        {
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError($"Coroutine couldn't be started because the game object '{owner.name}' is inactive!");
                return null;
            }
            var co = new Coroutine { owner = owner, routine = routine };
            running.Add(co);
            Advance(co);
            return co;
        }

        static void Advance(Coroutine co)
        {
            bool more = false;
            try { more = co.routine.MoveNext(); }
            catch (Exception e) { Debug.LogException(e); }
            if (!more) { Finish(co); return; }
            object current = co.routine.Current;
            if (current is WaitForSeconds wait) wait.until = Time.time + wait.seconds;
            else if (current is IEnumerator nested) current = Start(co.owner, nested);
            co.waiting = current;
        }

        static void Finish(Coroutine co) { co.done = true; running.Remove(co); }

        static bool Ready(Coroutine co, bool endOfFrame)
        {
            switch (co.waiting)
            {
                case WaitForEndOfFrame _: return endOfFrame;
                case WaitForSeconds wait: return !endOfFrame && Time.time >= wait.until - 0.0001f;
                case Coroutine inner: return !endOfFrame && (inner == null || inner.done);
                default: return !endOfFrame;
            }
        }

        static void Resume(bool endOfFrame)
        {
            foreach (var co in new List<Coroutine>(running))
                if (running.Contains(co) && Ready(co, endOfFrame)) Advance(co);
        }

        public static void AfterUpdate()
        {
            Resume(false);
            foreach (var call in new List<(MonoBehaviour owner, string method, float time)>(invokes))
            {
                if (!invokes.Contains(call) || Time.time < call.time - 0.0001f) continue;
                invokes.Remove(call);
                if (call.owner) Engine.SendMessage(call.owner, call.method);
            }
        }

        public static void EndOfFrame() => Resume(true);

        public static void Stop(MonoBehaviour owner, IEnumerator routine) => running.RemoveAll(c => c.owner == owner && c.routine == routine);
        public static void StopAll(MonoBehaviour owner) => running.RemoveAll(c => ReferenceEquals(c.owner, owner));

        public static void Invoke(MonoBehaviour owner, string method, float time) => invokes.Add((owner, method, Time.time + time));
        public static void CancelInvoke(MonoBehaviour owner, string method) =>
            invokes.RemoveAll(c => ReferenceEquals(c.owner, owner) && c.method == method);
    }
}
