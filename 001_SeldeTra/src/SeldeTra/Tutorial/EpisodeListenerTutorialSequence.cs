/*
 * Two-step tutorial for the episode listener app: its first launch shows collect_1 and a later
 * launch shows collect_3.
 */
using System.Collections.Generic;
using CalvaVan.Common;
using CalvaVan.SeldeTra;
using RSG;
using Zenject;

namespace SeldeTra.Tutorial
{
    public class EpisodeListenerTutorialSequence : BaseTutorialSequence
    {
        public class Factory : Factory<EpisodeListenerTutorialSequence> { }

        [Inject]
        public EpisodeListenerTutorialSequence(
            AllSeldeTra allSeldeTra)
        {
            // Steps are lambdas, so each wait for an app launch begins only when that step is
            // invoked.
            _sequenceSteps = new List<System.Func<IPromise>>
            {
                () => WaitForAppLaunched(allSeldeTra.EpisodeListenerApp)
                .Then(() => ShowDialogue("collect_1")),
                
                () => WaitForAppLaunched(allSeldeTra.EpisodeListenerApp)
                .Then(() => ShowDialogue("collect_3"))
            };
        }
    }
}
