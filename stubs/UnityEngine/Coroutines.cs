// Stand-in for the engine's coroutine scheduler and yield instructions (Coroutine, WaitForSeconds, WaitUntil...).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class YieldInstruction
    {
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour _owner;
        internal IEnumerator _root;
        internal readonly Stack<IEnumerator> _stack = new Stack<IEnumerator>();
        internal object _wait;
        internal float _waitUntil;
        internal int _waitFrame;
        internal bool _done;
        internal string _methodName;
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float _seconds;

        public WaitForSeconds(float seconds)
        {
            _seconds = seconds;
        }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }

        public object Current
        {
            get { return null; }
        }

        public bool MoveNext()
        {
            return keepWaiting;
        }

        public virtual void Reset()
        {
        }
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        readonly Func<bool> _predicate;

        public WaitUntil(Func<bool> predicate)
        {
            _predicate = predicate;
        }

        public override bool keepWaiting
        {
            get { return !_predicate(); }
        }
    }

    internal static class Coroutines
    {
        static readonly List<Coroutine> _all = new List<Coroutine>();

        internal static void Clear()
        {
            _all.Clear();
        }

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
        {
            var c = new Coroutine { _owner = owner, _root = routine };
            c._stack.Push(routine);
            owner._coroutines.Add(c);
            _all.Add(c);
            Step(c);
            return c;
        }

        internal static void Stop(MonoBehaviour owner, Predicate<Coroutine> which)
        {
            if (owner._coroutines.Count == 0)
            {
                return;
            }
            foreach (Coroutine c in owner._coroutines.ToArray())
            {
                if (which(c))
                {
                    Finish(c);
                }
            }
        }

        static void Finish(Coroutine c)
        {
            c._done = true;
            c._wait = null;
            c._stack.Clear();
            c._owner._coroutines.Remove(c);
            _all.Remove(c);
        }

        static void Step(Coroutine c)
        {
            // This gives up after 100000 moves without a wait, and the coroutine then goes on in a
            // later frame. Unity has no such cap and would stay in this frame.
            for (int guard = 0; guard < 100000 && !c._done; guard++)
            {
                IEnumerator top = c._stack.Peek();
                bool moved;
                try
                {
                    moved = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    Finish(c);
                    return;
                }
                if (c._done)
                {
                    return;
                }
                if (!moved)
                {
                    c._stack.Pop();
                    if (c._stack.Count == 0)
                    {
                        Finish(c);
                        return;
                    }
                    continue;
                }
                object cur = top.Current;
                c._waitFrame = Time.frameCount;
                switch (cur)
                {
                    case WaitForSeconds w:
                        c._wait = w;
                        c._waitUntil = Time.time + w._seconds;
                        return;
                    case CustomYieldInstruction ci:
                        if (!ci.keepWaiting)
                        {
                            continue;
                        }
                        c._wait = ci;
                        return;
                    case IEnumerator nested:
                        c._stack.Push(nested);
                        continue;
                    case Coroutine other:
                        if (other._done)
                        {
                            continue;
                        }
                        c._wait = other;
                        return;
                    case AsyncOperation op:
                        if (op.isDone)
                        {
                            continue;
                        }
                        c._wait = op;
                        return;
                    default:
                        c._wait = cur ?? NextFrame;
                        return;
                }
            }
        }

        static readonly object NextFrame = new object();

        static bool Ready(Coroutine c, bool endOfFrame)
        {
            switch (c._wait)
            {
                case WaitForEndOfFrame _:
                    return endOfFrame;
                case WaitForSeconds _:
                    return !endOfFrame && Time.frameCount > c._waitFrame && Time.time >= c._waitUntil;
                case CustomYieldInstruction ci:
                    return !endOfFrame && Time.frameCount > c._waitFrame && !ci.keepWaiting;
                case Coroutine other:
                    return !endOfFrame && other._done;
                case AsyncOperation op:
                    return !endOfFrame && op.isDone;
                default:
                    // Resumed on a later frame than the one it yielded in, as the engine does.
                    return !endOfFrame && Time.frameCount > c._waitFrame;
            }
        }

        internal static void Run(bool endOfFrame)
        {
            RunPass(endOfFrame, c => true);
            if (!endOfFrame)
            {
                // A coroutine waiting for another one resumes in the frame the other one ends.
                for (int pass = 0; pass < 8 && _all.Any(c => !c._done && c._wait is Coroutine o && o._done); pass++)
                {
                    RunPass(false, c => c._wait is Coroutine o && o._done);
                }
            }
        }

        static void RunPass(bool endOfFrame, Func<Coroutine, bool> filter)
        {
            foreach (Coroutine c in _all.Where(filter).ToArray())
            {
                if (c._done || c._owner._destroyed)
                {
                    continue;
                }
                bool ready;
                try
                {
                    ready = Ready(c, endOfFrame);
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    Finish(c);
                    continue;
                }
                if (ready)
                {
                    c._wait = null;
                    Step(c);
                }
            }
        }
    }
}
