/*
 * Two-step sword collection tutorial: launching the sword collection app shows "magiswords_1",
 * then viewing the my-swords page shows "magiswords_yourswords". The injected app list is only
 * captured by the first step's lambda, so SwordCollectionApp is read when that step runs.
 */
using System;
using System.Collections.Generic;
using CalvaVan.Common;
using CalvaVan.Common.Signals;
using RSG;
using Zenject;

namespace SeldeTra.Tutorial
{
	public partial class SwordCollectionTutorialSequence : BaseTutorialSequence
	{
		private readonly MySwordsPageViewedSignal _mySwordsPageViewedSignal;

		[Inject]
		public SwordCollectionTutorialSequence(MySwordsPageViewedSignal mySwordsPageViewedSignal, AllSeldeTra allSeldeTra)
		{
			_mySwordsPageViewedSignal = mySwordsPageViewedSignal;

			_sequenceSteps = new List<Func<IPromise>>();
			_sequenceSteps.Add(() => WaitForAppLaunched(allSeldeTra.SwordCollectionApp).Then(() => ShowDialogue("magiswords_1")));
			_sequenceSteps.Add(() => WaitForMySwordsViewed().Then(() => ShowDialogue("magiswords_yourswords")));
		}
		
		public class Factory : Factory<SwordCollectionTutorialSequence>
		{
			
		}
	}
}
