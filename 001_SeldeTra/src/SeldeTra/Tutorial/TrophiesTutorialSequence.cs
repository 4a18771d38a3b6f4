/*
 * Single-step tutorial that shows "trophies_1" once the trophies app launches. The app is read
 * from the injected list when the step runs.
 */
using System;
using System.Collections.Generic;
using CalvaVan.Common;
using CalvaVan.Common.Signals;
using RSG;
using Zenject;

namespace SeldeTra.Tutorial
{
	public class TrophiesTutorialSequence :BaseTutorialSequence
	{
		[Inject]
		public TrophiesTutorialSequence(AllSeldeTra allSeldeTra)
		{
			_sequenceSteps = new List<Func<IPromise>>();
			_sequenceSteps.Add(() => WaitForAppLaunched(allSeldeTra.TrophiesApp).Then(() => ShowDialogue("trophies_1")));
		}
		
		public class Factory : Factory<TrophiesTutorialSequence>
		{
			
		}
	}
}
