/*
 * Runs a timed listening session each time the object is enabled. A coroutine first samples about
 * one second of microphone input to check that any sound arrives. With sound, it starts the
 * controller and shows a countdown of _listenTime seconds, then reports "None" if nothing matched.
 * Without sound, it reports "NoMic" and shows the failed page. While listening it subscribes to
 * the detected and failed signals; the first outcome shows the found or failed page and stops the
 * session. Disabling the object stops the coroutine, unsubscribes and ends the microphone.
 */
using UnityEngine;
using Zenject;
using TMPro;
using CalvaVan.Common;
using System.Collections;


namespace CalvaVan.SeldeTra.EpisodeListenerApp
{
    public class TimedListener : MonoBehaviour
    {
        [SerializeField]
        private TMP_Text _timerText;

        /// <summary>
        /// Seconds the detection countdown runs after the microphone check passes.
        /// </summary>
        [SerializeField]
        private float _listenTime;

        private EpisodeListenerController _controller;
        private EpisodeDetectedSignal _episodeDetectedSignal;
        private EpisodeListenerMainView _mainView;
        /// <summary>
        /// Handle to ListeningRoutine, so StopListening can end it early.
        /// </summary>
        private Coroutine _timer;
        private EpisodeDetectionFailedSignal _episodeFailedSignal;
        private EpisodeDetectionFailedSignal.Trigger _episodeFailedTrigger;
        private CooldownController _cooldownController;

        [Inject]
        public void Construct(
            EpisodeListenerMainView mainView,
            EpisodeListenerController controller,
            EpisodeDetectedSignal episodeDetectedSignal,
            EpisodeDetectionFailedSignal episodeFailedSignal,
            EpisodeDetectionFailedSignal.Trigger episodeFailedTrigger,
            CooldownController cooldownController)
        {
            _controller = controller;
            _episodeDetectedSignal = episodeDetectedSignal;
            _episodeFailedSignal = episodeFailedSignal;
            _episodeFailedTrigger = episodeFailedTrigger;
            _mainView = mainView;
            _cooldownController = cooldownController;
        }

        private void OnEnable()
        {
            // Every enable starts a fresh session, including a new microphone check.
            _timer = StartCoroutine(ListeningRoutine());
        }

        private void OnDisable()
        {
            StopListening();
            // The check already ends the microphone when it finishes; this call covers a disable
            // during the check.
            Microphone.End(null);
        }

        private IEnumerator ListeningRoutine()
        {
            _timerText.text = "Please wait";

            // Default device (null), looping one-second clip at 44100 Hz, used only for the input
            // check.
            AudioClip clip = Microphone.Start(null, true, 1, 44100);
            bool hasInput = false;

            // Check window of about one second, counted down by frame time.
            float timer = 1;

            while (timer > 0)
            {
                int sampleWindow = 128;
                float volume = 0;
                float[] waveData = new float[sampleWindow];

                // Example: at write position 1000 this reads samples 871 to 998. Until the device
                // has written more than 129 samples, the position is negative and the frame only
                // ticks the timer.
                int micPosition = Microphone.GetPosition(null) - (sampleWindow + 1); //get data from current mic position
                if (micPosition < 0)
                {
                    timer -= Time.deltaTime;
                    yield return null;
                }
                else
                {
                    clip.GetData(waveData, micPosition);

                    // Volume is the largest squared sample in the window, so any non-zero sample
                    // counts as input.
                    for (int i = 0; i < sampleWindow; ++i)
                    {
                        //compute loudness
                        float wavePeak = waveData[i] * waveData[i];
                        if (volume < wavePeak)
                        {
                            volume = wavePeak;
                        }
                    }

                    if (volume > 0)
                    {
                        hasInput = true;
                        // Ends the loop after this frame; the deltaTime subtraction below only
                        // pushes the timer further below zero.
                        timer = 0;
                    }

                    timer -= Time.deltaTime;
                    yield return null;
                }
            }

            // Releases the check's recording before the controller starts real listening.
            Microphone.End(null);

            if (hasInput)
            {
                StartListening();

                float endTime = Time.time + _listenTime;
                while (Time.time < endTime)
                {
                    // Whole seconds left, rounded: 7.4 shows 7 and 7.6 shows 8.
                    _timerText.text = "Still detecting for " + Mathf.RoundToInt(endTime - Time.time);
                    yield return null;
                }

                // Timeout goes through the signal, so HandleEpisodeFailed (subscribed in
                // StartListening) shows the failed page and stops the session. An earlier outcome
                // would already have stopped this coroutine.
                _episodeFailedTrigger.Fire("None");
            }
            else
            {
                _episodeFailedTrigger.Fire("NoMic");
                // Shown directly because StartListening never ran on this path, so no handler is
                // subscribed to receive "NoMic".
                _mainView.ShowFailedPage();
            }
        }

        private void StartListening()
        {
            _controller.StartListening();

            // Removed again in StopListening, which every outcome and OnDisable reach, so handlers
            // do not pile up across sessions.
            _episodeDetectedSignal.Event += HandleEpisodeDetected;
            _episodeFailedSignal.Event += HandleEpisodeFailed;
        }

        private void StopListening()
        {
            if (_timer != null)
            {
                StopCoroutine(_timer);
            }

            _episodeDetectedSignal.Event -= HandleEpisodeDetected;
            _episodeFailedSignal.Event -= HandleEpisodeFailed;
            // Stops the real listener on a device, or kills the pending fake detection in the
            // editor.
            _controller.StopListening();
        }

        private void HandleEpisodeDetected(AcrEpisode episode)
        {
            //Check if player has gotten rewards from the episode today
            if (_cooldownController.GetDuration(episode.Id) > 0)
            {
                // Fired before StopListening below unsubscribes, so HandleEpisodeFailed still
                // receives it and shows the failed page.
                _episodeFailedTrigger.Fire("WaitDay");
            }
            else
            {
                _mainView.ShowFoundEpisode(episode);
            }

            StopListening();
        }

        private void HandleEpisodeFailed(string result)
        {
            _mainView.ShowFailedPage();
            StopListening();
        }
    }
}
