/*
 * Two-step tutorial for the videos app, showing videos_cyoa_1 on its first launch and
 * videos_cyoa_2 on a later one.
 */
using System.Collections.Generic;
using CalvaVan.Common;
using CalvaVan.SeldeTra;
using RSG;
using Zenject;

namespace SeldeTra.Tutorial
{
    public class EpisodeTutorialSequence : BaseTutorialSequence
    {
        public class Factory : Factory<EpisodeTutorialSequence> { }

        [Inject]
        public EpisodeTutorialSequence(
            AllSeldeTra allSeldeTra)
        {
            // Each step is a lambda, so its launch wait starts only when that step runs.
            _sequenceSteps = new List<System.Func<IPromise>>
            {
                () => WaitForAppLaunched(allSeldeTra.VideosApp)
                .Then(() => ShowDialogue("videos_cyoa_1")),

                () => WaitForAppLaunched(allSeldeTra.VideosApp)
                .Then(() => ShowDialogue("videos_cyoa_2"))
            };
        }
    }
}
