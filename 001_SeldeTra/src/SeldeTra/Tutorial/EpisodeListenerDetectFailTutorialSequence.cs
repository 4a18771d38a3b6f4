/*
 * Single-step tutorial that waits for an episode detection failure whose message is "WaitDay" and
 * then shows dialogue collect_2.
 */
using System.Collections.Generic;
using CalvaVan.SeldeTra;
using CalvaVan.SeldeTra.EpisodeListenerApp;
using CalvaVan.Utils;
using RSG;
using Zenject;

namespace SeldeTra.Tutorial
{
    public class EpisodeListenerDetectFailTutorialSequence : BaseTutorialSequence
    {
        public class Factory : Factory<EpisodeListenerDetectFailTutorialSequence> { }

        private readonly EpisodeDetectionFailedSignal _episodeDetectFailedSignal;

        [Inject]
        public EpisodeListenerDetectFailTutorialSequence(
            EpisodeDetectionFailedSignal episodeDetectFailedSignal)
        {
            _episodeDetectFailedSignal = episodeDetectFailedSignal;

            _sequenceSteps = new List<System.Func<IPromise>>
            {
                () => WaitForEpisodeDetectFail()
                .Then(() => ShowDialogue("collect_2"))
            };
        }

        /// <summary>
        /// Builds the step promise from the base class and resolves it from a temporary handler on
        /// the detection-failed signal.
        /// </summary>
        private IPromise WaitForEpisodeDetectFail()
        {
            var p = GetStepPromise();

            // Other failure messages are ignored, so the step stays pending until a "WaitDay"
            // failure arrives.
            System.Action<string> act = (string message) =>  {
                if (message == "WaitDay") {
                    p.Resolve();   
                }
            };

            _episodeDetectFailedSignal.Event += act;

            // Finally runs whether the promise resolves or is rejected, so the handler is removed
            // once the step settles and cannot fire for it again.
            p.Finally(() => {
                if (_episodeDetectFailedSignal != null) {
                    _episodeDetectFailedSignal.Event -= act;
                }
            });

            return p;
        }
    }
}
