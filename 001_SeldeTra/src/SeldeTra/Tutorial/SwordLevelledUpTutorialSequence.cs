/*
 * Single-step tutorial that waits for any sword to level up, through a promise tied to the
 * level-up signal, then shows "magiswords_levelup".
 */
using System;
using System.Collections.Generic;
using CalvaVan.Common;
using CalvaVan.Common.Signals;
using RSG;
using Zenject;

namespace SeldeTra.Tutorial
{
	public partial class SwordLevelledUpTutorialSequence : BaseTutorialSequence
	{
		private readonly SwordLevelledUpSignal _swordLevelledUpSignal;

		[Inject]
		public SwordLevelledUpTutorialSequence(SwordLevelledUpSignal swordLevelledUpSignal)
		{
			_swordLevelledUpSignal = swordLevelledUpSignal;

			_sequenceSteps = new List<Func<IPromise>>();
			_sequenceSteps.Add(() => WaitForSwordLevelledUp().Then(sword => ShowDialogue("magiswords_levelup")));
		}

		private IPromise<Sword> WaitForSwordLevelledUp()
		{
			var p = GetStepPromise<Sword>();
			// Any level-up resolves the step; the sword is passed on but the dialogue ignores it.
			Action<Sword> act = sword => p.Resolve(sword);
			_swordLevelledUpSignal.Event += act;
			// Removing the handler on settle keeps later level-ups from resolving a finished
			// promise.
			p.Finally(() => _swordLevelledUpSignal.Event -= act);
			return p;
		}
		
		public class Factory : Factory<SwordLevelledUpTutorialSequence>
		{
			
		}
	}
}
