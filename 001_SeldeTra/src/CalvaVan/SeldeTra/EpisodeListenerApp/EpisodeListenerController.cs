/*
 * Runs one episode-detection attempt, turns its outcome into signals, and then claims the reward
 * for the matched episode. StartListening clears the previous match. In the Unity editor it
 * schedules a fake detection after a random delay; on a device it starts the AcrCloudListener,
 * whose result comes back through OnListeningDone. DetectEpisode looks the code up in the
 * repository, keeps the match in _detectedEpisode and fires EpisodeDetectedSignal, or else fires
 * EpisodeDetectionFailedSignal with a reason. _detectedEpisode is the shared state: HasResult
 * reports it and CollectRewardFromDetectedVideo consumes it, so collecting needs an earlier
 * successful detection.
 */
using System;
using DG.Tweening;
using GalnoRex;
using GalnoRex.MeResponseVO.State;
using CalvaVan.Common;
using CalvaVan.Common.Repositories;
using RSG;
using UnityEngine;
using Zenject;


namespace CalvaVan.SeldeTra.EpisodeListenerApp
{
    public sealed class EpisodeListenerController
    {
        private readonly BackendService _backendService;
        private readonly AcrEpisodeRepository _acrEpisodeRepository;
        private readonly AcrCloudListener _acrCloudListener;

        private readonly EpisodeDetectedSignal.Trigger _episodeDetectedTrigger;
        private readonly EpisodeDetectionFailedSignal.Trigger _episodeFailedTrigger;

        /// <summary>
        /// Set only by DetectEpisode. Cleared by StartListening and by sending a reward claim, and
        /// restored if that claim fails.
        /// </summary>
        private AcrEpisode _detectedEpisode;

        [Inject]
        public EpisodeListenerController(
            BackendService backendService,
            AcrEpisodeRepository acrEpisodeRepository,
            EpisodeDetectedSignal.Trigger episodeDetectedTrigger,
            EpisodeDetectionFailedSignal.Trigger episodeFailedTrigger,
            AcrCloudListener acrCloudListener)
        {
            _backendService = backendService;
            _acrEpisodeRepository = acrEpisodeRepository;
            _episodeDetectedTrigger = episodeDetectedTrigger;
            _episodeFailedTrigger = episodeFailedTrigger;
            _acrCloudListener = acrCloudListener;
        }

        public void StartListening()
        {
            _detectedEpisode = null;
            if (Application.isEditor)
            {
                // Kills any pending fake detection first, so repeated StartListening calls do not
                // stack delayed detections.
                DOTween.Kill(this);
                DOVirtual
                    .DelayedCall(UnityEngine.Random.Range(2f, 13f), () => DetectEpisode("acr code"))
                    .SetId(this);
            }
            else
            {
                _acrCloudListener.StartListening().Done(OnListeningDone);
            }
        }

        public bool HasResult()
        {
            return _detectedEpisode != null;
        }

        private void OnListeningDone(AcrCloudListener.ListeningResult listeningResult)
        {
            Debug.LogFormat("OnListeningDone::succes:{0} - {1}",
                listeningResult.IsSucces, listeningResult.Result);

            // An unsuccessful result passes its Result text on as the failure reason, which
            // FailedPageView matches against its known codes.
            if (listeningResult.IsSucces)
            {
                DetectEpisode(listeningResult.Result);
            }
            else
            {
                OnFailure(listeningResult.Result);
            }
        }

        public void StopListening()
        {
            if (Application.isEditor)
            {
                DOTween.Kill(this);
            }
            else
            {
                _acrCloudListener.StopListening();
            }
        }

        public IPromise CollectRewardFromDetectedVideo()
        {
            var promise = new Promise();
            // Captured before the field is cleared below, so the failure handler can put this
            // episode back.
            var episode = _detectedEpisode;

            _backendService
                .EpisodeIdentify(episode.Id)
                .Done(vo =>
                      {
                          promise.Resolve();
                      },
                      ex =>
                      {
                          // Restores the episode only if no newer detection has filled the field
                          // while the request was pending.
                          if (_detectedEpisode == null)
                          {
                              _detectedEpisode = episode;
                          }
                          promise.Reject(ex);
                      });

            // The episode is cleared as soon as the request is sent, so HasResult turns false at
            // once and a second collect or the destroy path cannot claim the same episode again
            // while it is pending; it is put back if the request fails.
            _detectedEpisode = null;
            promise.Done();
            return promise;
        }

        public void GetReward()
        {
            // Fire-and-forget claim used when the view is destroyed with a detection still
            // unclaimed.
            CollectRewardFromDetectedVideo().Done();
        }

        private void OnFailure(string result)
        {
            _episodeFailedTrigger.Fire(result);
        }

        private void DetectEpisode(string code)
        {
            if (_acrEpisodeRepository.HasEpisodeWithAcrCode(code))
            {
                var episode = _acrEpisodeRepository.GetEpisodeFromAcrCode(code);
                _detectedEpisode = episode;

                _episodeDetectedTrigger.Fire(episode);
            }
            else
            {
                // "None" is the code that FailedPageView turns into the "sound not loud enough"
                // message.
                OnFailure("None");
            }
        }
    }
}
