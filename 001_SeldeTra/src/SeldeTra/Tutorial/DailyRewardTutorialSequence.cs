/*
 * Two-step tutorial for the daily reward app, showing one dialogue on its first launch and another
 * on a later launch.
 */
using System.Collections.Generic;
using CalvaVan.Common;
using CalvaVan.SeldeTra;
using RSG;
using Zenject;

namespace SeldeTra.Tutorial
{
    public class DailyRewardTutorialSequence : BaseTutorialSequence
    {
        public class Factory : Factory<DailyRewardTutorialSequence> { }

        [Inject]
        public DailyRewardTutorialSequence(
            AllSeldeTra allSeldeTra)
        {
            // Steps are lambdas, so each wait for an app launch starts only when its step is
            // invoked, not when the object is constructed.
            _sequenceSteps = new List<System.Func<IPromise>>
            {
                () => WaitForAppLaunched(allSeldeTra.DailyRewardApp)
                .Then(() => ShowDialogue("daily_reward _1")),
                
                () => WaitForAppLaunched(allSeldeTra.DailyRewardApp)
                .Then(() => ShowDialogue("daily_reward _2"))
            };
        }
    }
}
