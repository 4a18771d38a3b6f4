/*
 * Two-step tutorial for the daily reward app: each of two separate launches of the app is followed
 * by its own dialogue tag, used as written here.
 */
using System;
using System.Collections.Generic;
using RSG;

using Zenject;

namespace SeldeTra.Tutorial.Sequences
{
    public class DailyRewardTutorialSequence : BaseTutorialSequence
    {
        [Inject]
        public DailyRewardTutorialSequence(AllSeldeTra allSeldeTra)
        {
            _sequenceSteps = new List<Func<IPromise>>
            {
                () => WaitForAppLaunched(allSeldeTra.DailyRewardApp)
                    .Then(() => ShowDialogue("daily_reward _1")),

                () => WaitForAppLaunched(allSeldeTra.DailyRewardApp)
                    .Then(() => ShowDialogue("daily_reward _2")),
            };
        }

        public class Factory : Factory<DailyRewardTutorialSequence> { }
    }
}
