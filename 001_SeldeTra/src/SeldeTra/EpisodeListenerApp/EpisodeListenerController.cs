/*
 * Drives one episode detection. In the editor it fakes a recognition after a random delay; on a
 * device it asks AcrCloudListener and maps the returned ACRCloud id to an episode through the
 * repository. A match is kept in _detectedEpisode and announced through EpisodeDetectedSignal.
 * Each failure, including an id the repository does not know, is fired as
 * EpisodeDetectionFailedSignal with a reason string. The kept episode is later exchanged for a
 * reward through the backend.
 */
using Common.Content;
using Common.Repositories;
using DG.Tweening;
using GalnoRex;
using CalvaVan.Utils;
using RSG;
using UnityEngine;
using Zenject;

namespace SeldeTra.EpisodeListenerApp
{
    public sealed class EpisodeListenerController
    {
        private readonly BackendService _backendService;
        private readonly AcrEpisodeRepository _acrEpisodeRepository;
        private readonly AcrCloudListener _acrCloudListener;

        private readonly EpisodeDetectedSignal.Trigger _episodeDetectedTrigger;
        private readonly EpisodeDetectionFailedSignal.Trigger _episodeFailedTrigger;

        /// <summary>
        /// The episode waiting for its reward. It is null when nothing was detected or the reward
        /// has been claimed.
        /// </summary>
        private AcrEpisode _detectedEpisode;

        [Inject]
        public EpisodeListenerController(BackendService backendService, AcrEpisodeRepository acrEpisodeRepository,
            EpisodeDetectedSignal.Trigger episodeDetectedTrigger, EpisodeDetectionFailedSignal.Trigger episodeFailedTrigger, AcrCloudListener acrCloudListener)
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
                // Kills any pending fake detection tagged with this controller before scheduling a
                // new one, so repeated starts don't stack up.
                DOTween.Kill(this);
                // The delay is picked between 2 and 13 seconds. The fixed code counts as a
                // detection only if the repository holds an episode for it; otherwise it fails as
                // "None".
                DOVirtual.DelayedCall(Random.Range(2f, 13f), () => DetectEpisode("acr code")).SetId(this);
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
            Debug.LogFormat("OnListeningDone::succes:{0} - {1}",listeningResult.IsSucces, listeningResult.Result);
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
            // In the editor, stopping only cancels the scheduled fake detection.
            if (Application.isEditor)
                DOTween.Kill(this);
            else
                _acrCloudListener.StopListening();
        }

        /// <summary>
        /// Clears the detected episode straight away, so HasResult is false even before the backend
        /// call finishes; the returned promise resolves only on success, and a failed call puts the
        /// episode back.
        /// </summary>
        public IPromise CollectRewardFromDetectedVideo()
        {
            var p = new Promise();
            // The episode is captured before the field is cleared, so the error handler can put it
            // back.
            var episode = _detectedEpisode;
            _backendService.EpisodeIdentify(episode.Id).Done(vo => p.Resolve(), ex =>
            {
                if (_detectedEpisode == null) _detectedEpisode = episode;
                p.Reject(ex);
            });
            _detectedEpisode = null;
            p.Done();
            return p;
        }

        public void GetReward()
        {
            // Called when the view is destroyed with an unclaimed episode; nothing waits on the
            // outcome.
            CollectRewardFromDetectedVideo().Done();
        }

        private void OnFailure(string result)
        {
            _episodeFailedTrigger.Fire(result);
        }

        private void DetectEpisode(string code)
        {
            // Only codes the repository knows become detections; any other code fails as "None".
            if (_acrEpisodeRepository.HasEpisodeWithAcrCode(code))
            {
                _detectedEpisode = _acrEpisodeRepository.GetEpisodeFromAcrCode(code);
                _episodeDetectedTrigger.Fire(_detectedEpisode);
            }
            else
            {
                OnFailure("None");
            }
        }
    }
}
