/*
 * One-step tutorial that waits for an episode-detection failure carrying the message "WaitDay" and
 * then shows the "collect_2" dialogue. The step completes at most once, since completed progress
 * is stored.
 */
using System;
using System.Collections.Generic;
using RSG;

using Zenject;
using SeldeTra.EpisodeListenerApp;
using CalvaVan.Utils;

namespace SeldeTra.Tutorial.Sequences
{
    public class EpisodeListenerDetectFailTutorialSequence : BaseTutorialSequence
    {
        private readonly EpisodeDetectionFailedSignal _episodeDetectFailedSignal;

        [Inject]
        public EpisodeListenerDetectFailTutorialSequence(EpisodeDetectionFailedSignal episodeDetectFailedSignal)
        {
            _episodeDetectFailedSignal = episodeDetectFailedSignal;

            _sequenceSteps = new List<Func<IPromise>>
            {
                () => WaitForEpisodeDetectFail()
                    .Then(() => ShowDialogue("collect_2"))
            };
        }

        /// <summary>
        /// Failures with any other message are ignored, so the step keeps waiting. The handler is
        /// removed when the promise settles, including cancellation by Stop.
        /// </summary>
        private IPromise WaitForEpisodeDetectFail()
        {
            var p = GetStepPromise();
            Action<string> act = message =>
            {
                if (message == "WaitDay") p.Resolve();
            };

            _episodeDetectFailedSignal.Event += act;
            p.Finally(() => { if (_episodeDetectFailedSignal != null) _episodeDetectFailedSignal.Event -= act; });

            return p;
        }

        public class Factory : Factory<EpisodeListenerDetectFailTutorialSequence> { }
    }
}
