// Stand-in for RSG Promises (C-Sharp-Promise, pre-3.0 API): the non-generic promise, its interfaces, the
// pending-promise list and the unhandled-exception event, plus RSG.Promises' Each. Synchronous like the library:
// handlers run as soon as the promise settles (or at once if it already has); an exception in a handler rejects
// the promise that handler's call returned. Catch on a non-generic promise resolves the promise it returns once
// the handler has run; Finally's promise resolves after onComplete whichever way the source settled; a rejection
// that reaches Done goes to Promise.UnhandledException; settling a promise twice throws.
using System;
using System.Collections.Generic;
using System.Linq;

namespace RSG
{
    public enum PromiseState
    {
        Pending,
        Rejected,
        Resolved
    }

    public class ExceptionEventArgs : EventArgs
    {
        public ExceptionEventArgs(Exception exception)
        {
            Exception = exception;
        }

        public Exception Exception { get; private set; }
    }

    public interface IPromiseInfo
    {
        int Id { get; }

        string Name { get; }
    }

    public interface IRejectable
    {
        void Reject(Exception ex);
    }

    public interface IPendingPromise : IRejectable
    {
        void Resolve();
    }

    public interface IPromise
    {
        IPromise WithName(string name);

        void Done();

        void Done(Action onResolved);

        void Done(Action onResolved, Action<Exception> onRejected);

        IPromise Catch(Action<Exception> onRejected);

        IPromise Then(Action onResolved);

        IPromise Then(Func<IPromise> onResolved);

        IPromise<TConverted> Then<TConverted>(Func<IPromise<TConverted>> onResolved);

        IPromise ThenSequence(Func<IEnumerable<Func<IPromise>>> chain);

        IPromise Finally(Action onComplete);
    }

    public class Promise : IPromise, IPendingPromise, IPromiseInfo
    {
        private static int _nextId;
        private static readonly HashSet<IPromiseInfo> Pending = new HashSet<IPromiseInfo>();

        private List<Action> _onResolved = new List<Action>();
        private List<Action<Exception>> _onRejected = new List<Action<Exception>>();
        private Exception _rejection;

        public Promise()
        {
            Id = NewId();
            Track(this);
        }

        public static event EventHandler<ExceptionEventArgs> UnhandledException;

        public int Id { get; private set; }

        public string Name { get; internal set; }

        public PromiseState CurState { get; private set; }

        internal static int NewId()
        {
            return System.Threading.Interlocked.Increment(ref _nextId);
        }

        /// <summary>
        /// Every new promise is added to this set, unlike the library, which adds one only while
        /// Promise.EnablePromiseTracking is set (false by default); this stub has no such switch,
        /// and nothing outside the class can read the set.
        /// </summary>
        internal static void Track(IPromiseInfo promise)
        {
            lock (Pending)
            {
                Pending.Add(promise);
            }
        }

        internal static void Untrack(IPromiseInfo promise)
        {
            lock (Pending)
            {
                Pending.Remove(promise);
            }
        }

        internal static void PropagateUnhandledException(object sender, Exception ex)
        {
            var handler = UnhandledException;
            if (handler != null)
            {
                handler(sender, new ExceptionEventArgs(ex));
            }
        }

        // Ties a result promise to the outcome of a promise returned by a handler.
        internal static void Forward(IPromise source, Promise target)
        {
            source.Done(target.Resolve, target.Reject);
        }

        public void Resolve()
        {
            if (CurState != PromiseState.Pending)
            {
                throw new ApplicationException("Attempt to resolve a promise that is already in state: " + CurState
                    + ", a promise can only be resolved when it is still in state: " + PromiseState.Pending);
            }

            CurState = PromiseState.Resolved;
            Untrack(this);
            var handlers = _onResolved;
            _onResolved = null;
            _onRejected = null;
            foreach (var handler in handlers)
            {
                handler();
            }
        }

        public void Reject(Exception ex)
        {
            if (CurState != PromiseState.Pending)
            {
                throw new ApplicationException("Attempt to reject a promise that is already in state: " + CurState
                    + ", a promise can only be rejected when it is still in state: " + PromiseState.Pending);
            }

            _rejection = ex;
            CurState = PromiseState.Rejected;
            Untrack(this);
            var handlers = _onRejected;
            _onResolved = null;
            _onRejected = null;
            foreach (var handler in handlers)
            {
                handler(ex);
            }
        }

        // Registers the two continuations; runs the matching one at once when already settled.
        private void Subscribe(Action onResolved, Action<Exception> onRejected)
        {
            if (CurState == PromiseState.Pending)
            {
                _onResolved.Add(onResolved);
                _onRejected.Add(onRejected);
            }
            else if (CurState == PromiseState.Resolved)
            {
                onResolved();
            }
            else
            {
                onRejected(_rejection);
            }
        }

        public IPromise WithName(string name)
        {
            Name = name;
            return this;
        }

        public void Done()
        {
            Catch(ex => PropagateUnhandledException(this, ex));
        }

        public void Done(Action onResolved)
        {
            Then(onResolved).Catch(ex => PropagateUnhandledException(this, ex));
        }

        // The rejection is handled by onRejected; only exceptions thrown by the handlers count as unhandled.
        public void Done(Action onResolved, Action<Exception> onRejected)
        {
            Subscribe(() => Report(this, onResolved), ex => Report(this, () => onRejected(ex)));
        }

        internal static void Report(object sender, Action handler)
        {
            try
            {
                handler();
            }
            catch (Exception ex)
            {
                PropagateUnhandledException(sender, ex);
            }
        }

        public IPromise Catch(Action<Exception> onRejected)
        {
            var result = new Promise();
            result.Name = Name;
            Subscribe(result.Resolve, ex =>
            {
                try
                {
                    onRejected(ex);
                    result.Resolve();
                }
                catch (Exception handlerEx)
                {
                    result.Reject(handlerEx);
                }
            });
            return result;
        }

        /// <summary>
        /// A null onResolved is not checked here: calling it throws, so the returned promise is
        /// rejected. The library instead skips a null handler and resolves the returned promise.
        /// </summary>
        public IPromise Then(Action onResolved)
        {
            var result = new Promise();
            result.Name = Name;
            Subscribe(() =>
            {
                try
                {
                    onResolved();
                }
                catch (Exception ex)
                {
                    result.Reject(ex);
                    return;
                }

                result.Resolve();
            }, result.Reject);
            return result;
        }

        public IPromise Then(Func<IPromise> onResolved)
        {
            var result = new Promise();
            result.Name = Name;
            Subscribe(() =>
            {
                try
                {
                    Forward(onResolved(), result);
                }
                catch (Exception ex)
                {
                    result.Reject(ex);
                }
            }, result.Reject);
            return result;
        }

        public IPromise<TConverted> Then<TConverted>(Func<IPromise<TConverted>> onResolved)
        {
            var result = new Promise<TConverted>();
            result.WithName(Name);
            Subscribe(() =>
            {
                try
                {
                    Promise<TConverted>.Forward(onResolved(), result);
                }
                catch (Exception ex)
                {
                    result.Reject(ex);
                }
            }, result.Reject);
            return result;
        }

        public IPromise ThenSequence(Func<IEnumerable<Func<IPromise>>> chain)
        {
            return Then(() => Sequence(chain()));
        }

        public IPromise Finally(Action onComplete)
        {
            var settled = new Promise();
            settled.Name = Name;
            Subscribe(settled.Resolve, ex => settled.Resolve());
            return settled.Then(onComplete);
        }

        public static IPromise Resolved()
        {
            var promise = new Promise();
            promise.Resolve();
            return promise;
        }

        public static IPromise Rejected(Exception ex)
        {
            var promise = new Promise();
            promise.Reject(ex);
            return promise;
        }

        public static IPromise All(params IPromise[] promises)
        {
            return All((IEnumerable<IPromise>)promises);
        }

        public static IPromise All(IEnumerable<IPromise> promises)
        {
            var list = promises.ToArray();
            if (list.Length == 0)
            {
                return Resolved();
            }

            var result = new Promise();
            var remaining = list.Length;
            foreach (var promise in list)
            {
                promise.Then(() =>
                {
                    remaining--;
                    if (remaining == 0 && result.CurState == PromiseState.Pending)
                    {
                        result.Resolve();
                    }
                }).Catch(ex =>
                {
                    if (result.CurState == PromiseState.Pending)
                    {
                        result.Reject(ex);
                    }
                });
            }

            return result;
        }

        public static IPromise Sequence(IEnumerable<Func<IPromise>> fns)
        {
            return fns.Aggregate(Resolved(), (previous, fn) => previous.Then(fn));
        }
    }
}

namespace RSG.Promises
{
    public static class EnumerableExt
    {
        public static void Each<T>(this IEnumerable<T> source, Action<T> fn)
        {
            foreach (var item in source)
            {
                fn(item);
            }
        }
    }
}
