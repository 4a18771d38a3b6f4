/*
 * Runs a one-step tutorial that shows trophies_1 once the trophies app launches; the app settings
 * are used only in that step and not stored.
 */
using System;
using System.Collections.Generic;
using Zenject;
using RSG;
using Common.Signals;

namespace SeldeTra.Tutorial.Sequences
{
    public class TrophiesTutorialSequence : BaseTutorialSequence
    {
        [Inject]
        public TrophiesTutorialSequence(AllSeldeTra allSeldeTra)
        {
            _sequenceSteps = new List<Func<IPromise>>()
            {
                () => WaitForAppLaunched(allSeldeTra.TrophiesApp)
                    .Then(() => ShowDialogue("trophies_1")),
            };
        }

        public new class Factory : Factory<TrophiesTutorialSequence>
        {}
    }
}
