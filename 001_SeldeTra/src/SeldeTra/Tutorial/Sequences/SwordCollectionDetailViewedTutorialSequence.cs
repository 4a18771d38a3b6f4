/*
 * Shows the magiswords_sword dialogue in a one-step tutorial once any sword's details are viewed;
 * the sword value resolves the step, but the dialogue ignores it.
 */
using System;
using System.Collections.Generic;
using RSG;
using Zenject;
using Common.Signals;

namespace SeldeTra.Tutorial.Sequences
{
    public partial class SwordCollectionDetailViewedTutorialSequence : BaseTutorialSequence
    {
        private readonly SwordDetailsViewedSignal _swordDetailsViewedSignal;

        [Inject]
        public SwordCollectionDetailViewedTutorialSequence(SwordDetailsViewedSignal swordDetailsViewedSignal)
        {
            _swordDetailsViewedSignal = swordDetailsViewedSignal;

            _sequenceSteps = new List<Func<IPromise>>()
            {
                () => WaitForSwordDetailsViewed()
                    .Then(sword => ShowDialogue("magiswords_sword")),
            };
        }

        /// <summary>
        /// Subscribes before returning and unsubscribes in Finally, so only views after this call
        /// resolve it, and the handler is dropped once the step settles.
        /// </summary>
        private IPromise<Common.Content.Sword> WaitForSwordDetailsViewed()
        {
            var p = GetStepPromise<Common.Content.Sword>();
            Action<Common.Content.Sword> act = sword => p.Resolve(sword);
            _swordDetailsViewedSignal.Event += act;
            p.Finally(() => _swordDetailsViewedSignal.Event -= act);
            return p;
        }

        public new class Factory : Factory<SwordCollectionDetailViewedTutorialSequence>
        {
        }
    }
}
