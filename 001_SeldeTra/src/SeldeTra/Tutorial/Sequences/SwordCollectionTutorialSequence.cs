/*
 * Runs a two-step sword collection tutorial: launching the sword collection app shows
 * magiswords_1, then viewing the my swords page shows magiswords_yourswords. The page wait
 * resolves on the next page-viewed signal and removes its handler when the promise settles.
 */
using System;
using System.Collections.Generic;
using Zenject;
using RSG;
using Common.Signals;
using Common.User;

namespace SeldeTra.Tutorial.Sequences
{
    public partial class SwordCollectionTutorialSequence : BaseTutorialSequence
    {
        private readonly MySwordsPageViewedSignal    _mySwordsPageViewedSignal;

        [Inject]
        public SwordCollectionTutorialSequence
        (
            MySwordsPageViewedSignal mySwordsPageViewedSignal,
            AllSeldeTra              allSeldeTra
        )
        {
            _mySwordsPageViewedSignal          = mySwordsPageViewedSignal;

            _sequenceSteps = new List<Func<IPromise>>()
            {
                () => WaitForAppLaunched(allSeldeTra.SwordCollectionApp)
                    .Then(() => ShowDialogue("magiswords_1")),
                () => WaitForMySwordsViewed()
                    .Then(() => ShowDialogue("magiswords_yourswords")),
            };
        }

        /// <summary>
        /// A my swords page view before this call does not resolve the step.
        /// </summary>
        private IPromise WaitForMySwordsViewed()
        {
            var p = GetStepPromise();
            Action act = () => p.Resolve();
            _mySwordsPageViewedSignal.Event += act;
            p.Finally(() => _mySwordsPageViewedSignal.Event -= act);
            return p;
        }

        public new class Factory : Factory<SwordCollectionTutorialSequence>
        {}
    }
}
