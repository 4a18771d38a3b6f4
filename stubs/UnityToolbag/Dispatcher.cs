// Stand-in for UnityToolbag's Dispatcher: a MonoBehaviour that runs actions queued from any thread on the main
// thread, in its Update. The game creates one ("[Dispatcher]") through its installer.
using System;
using System.Collections.Generic;
using System.Threading;
using UnityEngine;

namespace UnityToolbag
{
    public class Dispatcher : MonoBehaviour
    {
        private static readonly object Lock = new object();
        private static readonly Queue<Action> Queue = new Queue<Action>();
        private static Dispatcher _instance;
        private static int _mainThreadId = -1;

        private static bool IsMainThread
        {
            get { return Thread.CurrentThread.ManagedThreadId == _mainThreadId; }
        }

        // Queues the action for the next Update; on the main thread it runs at once.
        public static void InvokeAsync(Action action)
        {
            if (!HasInstance())
            {
                return;
            }

            if (IsMainThread)
            {
                action();
                return;
            }

            lock (Lock)
            {
                Queue.Enqueue(action);
            }
        }

        // Like InvokeAsync, but a background caller waits until the main thread has run the action.
        public static void Invoke(Action action)
        {
            if (!HasInstance())
            {
                return;
            }

            if (IsMainThread)
            {
                action();
                return;
            }

            using (var ran = new ManualResetEventSlim(false))
            {
                lock (Lock)
                {
                    Queue.Enqueue(() =>
                    {
                        try
                        {
                            action();
                        }
                        finally
                        {
                            ran.Set();
                        }
                    });
                }

                ran.Wait();
            }
        }

        private static bool HasInstance()
        {
            if (_instance == null)
            {
                // With no Dispatcher, this stub logs an error and drops the action, unlike
                // UnityToolbag's Dispatcher, which throws an InvalidOperationException.
                Debug.LogError("No Dispatcher exists in the scene. Actions will not be invoked!");
                return false;
            }

            return true;
        }

        private void Awake()
        {
            if (_instance != null && _instance != this)
            {
                Destroy(this);
                return;
            }

            _instance = this;
            _mainThreadId = Thread.CurrentThread.ManagedThreadId;
        }

        private void Update()
        {
            while (true)
            {
                Action action;
                lock (Lock)
                {
                    if (Queue.Count == 0)
                    {
                        return;
                    }

                    action = Queue.Dequeue();
                }

                try
                {
                    action();
                }
                catch (Exception ex)
                {
                    Debug.LogException(ex);
                }
            }
        }

        private void OnDestroy()
        {
            if (_instance == this)
            {
                _instance = null;
            }
        }
    }
}
