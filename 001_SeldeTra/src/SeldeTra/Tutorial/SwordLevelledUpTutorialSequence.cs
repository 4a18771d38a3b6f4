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

			// This waits on sword details being viewed rather than on the levelled-up signal
			// stored above.
			_sequenceSteps = new List<Func<IPromise>>();
			_sequenceSteps.Add(() => WaitForSwordDetailsViewed().Then(sword => ShowDialogue("magiswords_levelup")));
		}
		
		public class Factory : Factory<SwordLevelledUpTutorialSequence>
		{
			
		}
	}
}
