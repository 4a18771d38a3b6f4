/*
 * Runs Unity WWW requests as coroutines on the injected provider and exposes them as promises.
 * Fetch resolves with the completed WWW or rejects with its error text. Unless told otherwise, it
 * also fires the network error signal with a readable message. CheckReachability only resolves,
 * with a bool, and stops waiting once the first bytes arrive.
 */
using System;
using System.Collections;
using GalnoRex.Signals;
using Common;
using RSG;
using Zenject;
using UnityEngine;

namespace CalvaVan.Utils
{
    public class WWWAdapter
    {
        private readonly ICoroutineProvider _coroutineProvider;
        private readonly NetworkErrorSignal.Trigger _networkErrorTrigger;

        [Inject]
        public WWWAdapter(ICoroutineProvider coroutineProvider, NetworkErrorSignal.Trigger networkErrorTrigger)
        {
            _coroutineProvider = coroutineProvider;
            _networkErrorTrigger = networkErrorTrigger;
        }

        public Promise<WWW> Fetch(string uri, bool signalOnError = true)
        {
            var promise = new Promise<WWW>();
            _coroutineProvider.StartCoroutine(WWWRoutine(uri, promise, signalOnError: signalOnError));
            return promise;
        }

        public Promise<WWW> Fetch(Uri uri, bool signalOnError = true)
        {
            return Fetch(uri.AbsoluteUri, signalOnError: signalOnError);
        }

        public IPromise<bool> CheckReachability(string url)
        {
            var promise = new Promise<bool>();
            _coroutineProvider.StartCoroutine(ReachabilityRoutine(url, promise));
            return promise;
        }

        private IEnumerator WWWRoutine(string url, Promise<WWW> promise, bool signalOnError = true)
        {
            // Then handlers run inside Resolve, before this using block disposes the WWW, so
            // callers read its data in those handlers.
            using (var www = new WWW(url))
            {
                yield return www;

                if (!string.IsNullOrEmpty(www.error))
                {
                    promise.Reject(new Exception(www.error));

                    if (signalOnError)
                    {
                        // The message is the readable text, the raw error and the URL, each on its
                        // own line.
                        _networkErrorTrigger.Fire(www.error, NicyFyError(www.error) + "\n" + www.error + "\n" + url, null);
                    }
                }
                else
                {
                    promise.Resolve(www);
                }
            }
        }

        /// <summary>
        /// Only errors containing resolve host are rewritten, to the offline message; any other
        /// text passes through unchanged.
        /// </summary>
        private string NicyFyError(string wwwError)
        {
            // Offline
            if (wwwError.Contains("resolve host"))
            {
                return "Could not connect to the internet";
            }
            return wwwError;
        }

        private IEnumerator ReachabilityRoutine(string url, IPendingPromise<bool> promise)
        {
            using (var www = new WWW(url))
            {
                // Stops as soon as the first bytes arrive, an error appears or the request
                // completes, so the whole body is not downloaded.
                while (www.bytesDownloaded <= 0 && string.IsNullOrEmpty(www.error) && !www.isDone)
                {
                    yield return null;
                }

                // True when data arrived or the request finished without error; any error text
                // gives false.
                var success = (www.bytesDownloaded > 0 || www.isDone) && string.IsNullOrEmpty(www.error);
                promise.Resolve(success);
            }
        }
    }
}
