/*
 * One-step tutorial that shows "homescreen_returned_1" the first time the launch app is opened.
 */
using System;
using System.Collections.Generic;
using RSG;
using Zenject;

namespace SeldeTra.Tutorial.Sequences
{
	public class HomescreenTutorialSequence : BaseTutorialSequence
	{
		[Inject]
		public HomescreenTutorialSequence(AllSeldeTra allSeldeTra)
		{
			_sequenceSteps = new List<Func<IPromise>>
			{
				() => WaitForAppLaunched(allSeldeTra.LaunchApp)
					.Then(() => ShowDialogue("homescreen_returned_1"))
			};
		}

		public class Factory : Factory<HomescreenTutorialSequence> { }
	}
}
