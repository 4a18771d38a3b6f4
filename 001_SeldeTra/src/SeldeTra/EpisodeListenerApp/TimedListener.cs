/*
 * Runs one listening attempt each time its object is enabled. First it checks for about a second
 * that the microphone delivers any sound. It then asks the controller to listen while it counts
 * down _listenTime seconds on screen. A detection or failure signal in that window ends the
 * attempt with the found episode, a WaitDay failure or the failure page; if the window runs out it
 * fires "None". Disabling the object stops the coroutine, unsubscribes, stops the controller and
 * closes the microphone.
 */
using System.Collections;
using Common;
using Common.Content;
using Localization;
using TMPro;
using UnityEngine;
using Zenject;

namespace SeldeTra.EpisodeListenerApp
{
    public class TimedListener : MonoBehaviour
    {
        [SerializeField] private TMP_Text _timerText;
        [SerializeField] private float _listenTime;

        private EpisodeListenerController _controller;
        private EpisodeDetectedSignal _episodeDetectedSignal;
        private EpisodeListenerMainView _mainView;
        private Coroutine _timer;
        private EpisodeDetectionFailedSignal _episodeFailedSignal;
        private EpisodeDetectionFailedSignal.Trigger _episodeFailedTrigger;
        private CooldownController _cooldownController;

        [Inject] private Localizer _localizer;

        [Inject]
        public void Construct(EpisodeListenerMainView mainView, EpisodeListenerController controller,
            EpisodeDetectedSignal episodeDetectedSignal, EpisodeDetectionFailedSignal episodeFailedSignal,
            EpisodeDetectionFailedSignal.Trigger episodeFailedTrigger, CooldownController cooldownController)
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
            // The coroutine handle is kept so StopListening can stop it.
            _timer = StartCoroutine(ListeningRoutine());
        }

        private void OnDisable()
        {
            StopListening();
            Microphone.End(null);
        }

        private IEnumerator ListeningRoutine()
        {
            _timerText.text = _localizer["collect_pleasewait"];
            // A looping one-second clip on the default device at 44100 Hz, used only for the input
            // check.
            var clip = Microphone.Start(null, true, 1, 44100);
            var hasInput = false;
            // Budget in seconds for the input check. Frames that don't yet have enough recorded
            // samples still use up part of it.
            var timer = 1f;

            while (timer > 0)
            {
                const int sampleWindow = 128;
                var volume = 0f;
                var waveData = new float[sampleWindow];
                // Reads the newest 128 samples, ending one sample before the write position. Early
                // on, the position is below 129, so the window can't be read yet.
                var micPosition = Microphone.GetPosition(null) - (sampleWindow + 1);
                if (micPosition < 0)
                {
                    timer -= Time.deltaTime;
                    yield return null;
                    continue;
                }
                
                clip.GetData(waveData, micPosition);

                for (var i = 0; i < sampleWindow; ++i)
                {
                    // Squaring makes negative samples count, so volume becomes the largest squared
                    // amplitude in the window; any non-zero sample counts as input.
                    var wavePeak = waveData[i] * waveData[i];
                    if (volume < wavePeak)
                    {
                        volume = wavePeak;
                    }
                }

                if (volume > 0)
                {
                    hasInput = true;
                    // Setting the timer to 0 ends the loop after this frame's decrement.
                    timer = 0;
                }

                timer -= Time.deltaTime;
                yield return null;
            }

            // The test microphone is closed before the controller starts its own recording.
            Microphone.End(null);
            
            if (hasInput)
            {
                StartListening();
                var endTime = Time.time + _listenTime;
                while (Time.time < endTime)
                {
                    // Shows the seconds left, rounded; for example, 7.6 remaining shows 8.
                    _timerText.text = _localizer["collect_still_detecting"].WithParam("duration", Mathf.RoundToInt(endTime - Time.time));
                    yield return null;
                }

                // Reached only if no signal stopped the coroutine first. Firing "None" reaches
                // HandleEpisodeFailed, which shows the failure page and stops.
                _episodeFailedTrigger.Fire("None");
            }
            else
            {
                // The handlers are not subscribed on this path, so the failure page is shown
                // directly here.
                _episodeFailedTrigger.Fire("NoMic");
                _mainView.ShowFailedPage();
            }
        }

        private void StartListening()
        {
            _controller.StartListening();
            // Subscriptions start only after a successful input check and are removed in
            // StopListening. Failures fired by the controller or by this class both reach
            // HandleEpisodeFailed.
            _episodeDetectedSignal.Event += HandleEpisodeDetected;
            _episodeFailedSignal.Event += HandleEpisodeFailed;
        }

        private void StopListening()
        {
            if (_timer != null)
                StopCoroutine(_timer);

            _episodeDetectedSignal.Event -= HandleEpisodeDetected;
            _episodeFailedSignal.Event -= HandleEpisodeFailed;
             _controller.StopListening();
        }

        private void HandleEpisodeDetected(AcrEpisode episode)
        {
            // An episode still on cooldown is reported as a WaitDay failure while the failure
            // handler is still subscribed.
            if (_cooldownController.GetDuration(episode.Id) > 0)
            {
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
