// Stand-in for RSG Promises' PromiseTimer: promises that resolve when a condition holds, checked each time the
// owner calls Update(deltaTime) (the game calls it from its tick). A predicate that throws rejects its promise.
using System;
using System.Collections.Generic;

namespace RSG
{
    public struct TimeData
    {
        public float elapsedTime;
    }

    public interface IPromiseTimer
    {
        IPromise WaitFor(float seconds);

        IPromise WaitUntil(Func<TimeData, bool> predicate);

        IPromise WaitWhile(Func<TimeData, bool> predicate);

        void Update(float deltaTime);
    }

    public class PromiseTimer : IPromiseTimer
    {
        private class Wait
        {
            public Func<TimeData, bool> Predicate;
            public Promise Promise;
            public float StartTime;
        }

        private readonly List<Wait> _waiting = new List<Wait>();
        private float _curTime;

        public IPromise WaitFor(float seconds)
        {
            return WaitUntil(t => t.elapsedTime >= seconds);
        }

        public IPromise WaitWhile(Func<TimeData, bool> predicate)
        {
            return WaitUntil(t => !predicate(t));
        }

        public IPromise WaitUntil(Func<TimeData, bool> predicate)
        {
            var promise = new Promise();
            _waiting.Add(new Wait { Predicate = predicate, Promise = promise, StartTime = _curTime });
            return promise;
        }

        public void Update(float deltaTime)
        {
            _curTime += deltaTime;
            // A snapshot: waits added by handlers during this update are first checked on the next one.
            foreach (var wait in _waiting.ToArray())
            {
                bool done;
                try
                {
                    done = wait.Predicate(new TimeData { elapsedTime = _curTime - wait.StartTime });
                }
                catch (Exception ex)
                {
                    _waiting.Remove(wait);
                    wait.Promise.Reject(ex);
                    continue;
                }

                if (done)
                {
                    _waiting.Remove(wait);
                    wait.Promise.Resolve();
                }
            }
        }
    }
}
