// Stand-in for RSG Promises (C-Sharp-Promise, pre-3.0 API): the promise of a value. Catch on it returns a
// promise of the same type that passes the rejection on after the handler has run (so a following Then or
// Done(onResolved) is skipped); settling a promise twice throws.
using System;
using System.Collections.Generic;
using System.Linq;

namespace RSG
{
    public interface IPendingPromise<T> : IRejectable
    {
        void Resolve(T value);
    }

    public interface IPromise<T>
    {
        IPromise<T> WithName(string name);

        void Done();

        void Done(Action<T> onResolved);

        void Done(Action<T> onResolved, Action<Exception> onRejected);

        IPromise<T> Catch(Action<Exception> onRejected);

        IPromise Then(Action<T> onResolved);

        IPromise Then(Func<T, IPromise> onResolved);

        IPromise<TConverted> Then<TConverted>(Func<T, IPromise<TConverted>> onResolved);

        IPromise<TConverted> Then<TConverted>(Func<T, IPromise<TConverted>> onResolved, Func<Exception, IPromise<TConverted>> onRejected);

        IPromise<TConverted> Then<TConverted>(Func<T, TConverted> transform);
    }

    public class Promise<T> : IPromise<T>, IPendingPromise<T>, IPromiseInfo
    {
        private List<Action<T>> _onResolved = new List<Action<T>>();
        private List<Action<Exception>> _onRejected = new List<Action<Exception>>();
        private T _value;
        private Exception _rejection;

        public Promise()
        {
            Id = Promise.NewId();
            // The promise is always tracked, as in the non-generic constructor, whereas the
            // library tracks it only while Promise.EnablePromiseTracking is set.
            Promise.Track(this);
        }

        public int Id { get; private set; }

        public string Name { get; internal set; }

        public PromiseState CurState { get; private set; }

        internal static void Forward(IPromise<T> source, Promise<T> target)
        {
            source.Then(value => target.Resolve(value)).Catch(target.Reject);
        }

        // The promise that next returns settles target; a throw in next rejects it.
        internal static void Forward(Func<IPromise<T>> next, Promise<T> target)
        {
            try
            {
                Forward(next(), target);
            }
            catch (Exception ex)
            {
                target.Reject(ex);
            }
        }

        public void Resolve(T value)
        {
            if (CurState != PromiseState.Pending)
            {
                throw new ApplicationException("Attempt to resolve a promise that is already in state: " + CurState
                    + ", a promise can only be resolved when it is still in state: " + PromiseState.Pending);
            }

            _value = value;
            CurState = PromiseState.Resolved;
            Promise.Untrack(this);
            var handlers = _onResolved;
            _onResolved = null;
            _onRejected = null;
            foreach (var handler in handlers)
            {
                handler(value);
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
            Promise.Untrack(this);
            var handlers = _onRejected;
            _onResolved = null;
            _onRejected = null;
            foreach (var handler in handlers)
            {
                handler(ex);
            }
        }

        private void Subscribe(Action<T> onResolved, Action<Exception> onRejected)
        {
            if (CurState == PromiseState.Pending)
            {
                _onResolved.Add(onResolved);
                _onRejected.Add(onRejected);
            }
            else if (CurState == PromiseState.Resolved)
            {
                onResolved(_value);
            }
            else
            {
                onRejected(_rejection);
            }
        }

        public IPromise<T> WithName(string name)
        {
            Name = name;
            return this;
        }

        public void Done()
        {
            Catch(ex => Promise.PropagateUnhandledException(this, ex));
        }

        public void Done(Action<T> onResolved)
        {
            Then(onResolved).Catch(ex => Promise.PropagateUnhandledException(this, ex));
        }

        // The rejection is handled by onRejected; only exceptions thrown by the handlers count as unhandled.
        public void Done(Action<T> onResolved, Action<Exception> onRejected)
        {
            Subscribe(value => Promise.Report(this, () => onResolved(value)), ex => Promise.Report(this, () => onRejected(ex)));
        }

        // Like the library (before 3.0): the handler observes the rejection, which then passes on.
        public IPromise<T> Catch(Action<Exception> onRejected)
        {
            var result = new Promise<T>();
            result.Name = Name;
            Subscribe(result.Resolve, ex =>
            {
                try
                {
                    onRejected(ex);
                }
                catch (Exception handlerEx)
                {
                    ex = handlerEx;
                }

                result.Reject(ex);
            });
            return result;
        }

        /// <summary>
        /// A null onResolved is not checked here: the call throws and the returned promise is
        /// rejected, whereas the library skips a null handler and resolves the returned promise.
        /// </summary>
        public IPromise Then(Action<T> onResolved)
        {
            var result = new Promise();
            result.Name = Name;
            Subscribe(value =>
            {
                try
                {
                    onResolved(value);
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

        public IPromise Then(Func<T, IPromise> onResolved)
        {
            var result = new Promise();
            result.WithName(Name);
            Subscribe(value =>
            {
                try
                {
                    Promise.Forward(onResolved(value), result);
                }
                catch (Exception ex)
                {
                    result.Reject(ex);
                }
            }, result.Reject);
            return result;
        }

        public IPromise<TConverted> Then<TConverted>(Func<T, IPromise<TConverted>> onResolved)
        {
            var result = new Promise<TConverted>();
            result.Name = Name;
            Subscribe(value => Promise<TConverted>.Forward(() => onResolved(value), result), result.Reject);
            return result;
        }

        // The promise that onResolved or onRejected returns settles the result.
        public IPromise<TConverted> Then<TConverted>(Func<T, IPromise<TConverted>> onResolved, Func<Exception, IPromise<TConverted>> onRejected)
        {
            var result = new Promise<TConverted>();
            result.Name = Name;
            Subscribe(value => Promise<TConverted>.Forward(() => onResolved(value), result),
                ex => Promise<TConverted>.Forward(() => onRejected(ex), result));
            return result;
        }

        public IPromise<TConverted> Then<TConverted>(Func<T, TConverted> transform)
        {
            return Then(value => Promise<TConverted>.Resolved(transform(value)));
        }

        public IPromise Finally(Action onComplete)
        {
            var settled = new Promise();
            settled.WithName(Name);
            Subscribe(value => settled.Resolve(), ex => settled.Resolve());
            return settled.Then(onComplete);
        }

        public static IPromise<T> Resolved(T value)
        {
            var promise = new Promise<T>();
            promise.Resolve(value);
            return promise;
        }

        public static IPromise<IEnumerable<T>> All(params IPromise<T>[] promises)
        {
            return All((IEnumerable<IPromise<T>>)promises);
        }

        public static IPromise<IEnumerable<T>> All(IEnumerable<IPromise<T>> promises)
        {
            var list = promises.ToArray();
            var values = new T[list.Length];
            if (list.Length == 0)
            {
                return Promise<IEnumerable<T>>.Resolved(values);
            }

            var result = new Promise<IEnumerable<T>>();
            var remaining = list.Length;
            for (var i = 0; i < list.Length; i++)
            {
                var index = i;
                list[i].Then(value =>
                {
                    values[index] = value;
                    remaining--;
                    if (remaining == 0 && result.CurState == PromiseState.Pending)
                    {
                        result.Resolve(values);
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
    }
}
