/*
 * Single-step tutorial that shows the "magiswords_sword" dialogue once WaitForSwordDetailsViewed
 * resolves with a sword. The sword value is ignored, and the constructor only stores the injected
 * signal.
 */
using System;
using System.Collections.Generic;
using CalvaVan.Common.Signals;
using RSG;
using Zenject;

namespace SeldeTra.Tutorial
{
	public partial class SwordCollectionDetailViewedTutorialSequence : BaseTutorialSequence
	{
		private readonly SwordDetailsViewedSignal _swordDetailsViewedSignal;

		[Inject]
		public SwordCollectionDetailViewedTutorialSequence(SwordDetailsViewedSignal swordDetailsViewedSignal)
		{
			_swordDetailsViewedSignal = swordDetailsViewedSignal;
			
			_sequenceSteps = new List<Func<IPromise>>();
			_sequenceSteps.Add(() => WaitForSwordDetailsViewed().Then(sword => ShowDialogue("magiswords_sword")));
		}
		
		public class Factory : Factory<SwordCollectionDetailViewedTutorialSequence>
		{
			
		}
	}
}
