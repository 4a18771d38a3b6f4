/*
 * Shows the magiswords_levelup dialogue in a single step once a sword fusion is signalled.
 */
using System;
using System.Collections.Generic;
using Zenject;
using RSG;
using Common.Signals;

namespace SeldeTra.Tutorial.Sequences
{
    public partial class SwordLevelUpTutorialSequence : BaseTutorialSequence
    {
        private readonly SwordFusedSignal    _swordFusedSignal;

        [Inject]
        public SwordLevelUpTutorialSequence(SwordFusedSignal swordFusedSignal)
        {
            _swordFusedSignal = swordFusedSignal;

            _sequenceSteps = new List<Func<IPromise>>()
            {
                () => WaitForSwordMerge()
                    .Then(sword => ShowDialogue("magiswords_levelup")),
            };
        }

        /// <summary>
        /// Resolves with the sword from the first fusion signal after the call; the handler is
        /// removed in Finally.
        /// </summary>
        private IPromise<Common.Content.Sword> WaitForSwordMerge()
        {
            var p = GetStepPromise<Common.Content.Sword>();
            Action<Common.Content.Sword> act = sword => p.Resolve(sword);
            _swordFusedSignal.Event += act;
            p.Finally(() => _swordFusedSignal.Event -= act);
            return p;
        }

        public new class Factory : Factory<SwordLevelUpTutorialSequence>
        {}
    }
}
