/*
 * Once the app signals it has initialized, this opens the default microphone for one frame and
 * closes it again. On platforms that guard the microphone, this makes the permission request
 * happen at start-up rather than at the first listen. It subscribes in its constructor and
 * unsubscribes in Dispose. The global installer binds it non-lazily so it exists before the signal
 * fires.
 */
using System;
using System.Collections;
using Common;
using Common.Signals;
using UnityEngine;

namespace SeldeTra.EpisodeListenerApp
{
    public sealed class AskMicrophonePermission : IDisposable
    {
        private readonly AppDidInitializeSignal _appDidInitializeSignal;
        private readonly ICoroutineProvider _coroutineProvider;

        public AskMicrophonePermission(AppDidInitializeSignal appDidInitializeSignal, ICoroutineProvider coroutineProvider)
        {
            _appDidInitializeSignal = appDidInitializeSignal;
            _coroutineProvider = coroutineProvider;

            _appDidInitializeSignal.Event += AppDidInitialize;
        }

        public void Dispose()
        {
            _appDidInitializeSignal.Event -= AppDidInitialize;
        }

        private void AppDidInitialize()
        {
            _coroutineProvider.StartCoroutine(MicrophoneRoutine());
        }

        private IEnumerator MicrophoneRoutine()
        {
            // Opens the default device (null) with a looping one-second clip at 44100 Hz; the clip
            // itself is never read.
            Microphone.Start(null, true, 1, 44100);
            yield return null;
            Microphone.End(null);
        }
    }
}
