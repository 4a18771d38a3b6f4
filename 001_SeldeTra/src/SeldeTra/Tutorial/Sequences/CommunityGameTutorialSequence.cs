/*
 * Two-step tutorial: the first launch of the community challenge app shows "challenge_1", and a
 * later launch shows "challenge_2".
 */
using System;
using System.Collections.Generic;
using RSG;
using Zenject;

namespace SeldeTra.Tutorial.Sequences
{
	public class CommunityGameTutorialSequence : BaseTutorialSequence
	{
		[Inject]
		public CommunityGameTutorialSequence(AllSeldeTra allSeldeTra)
		{
			_sequenceSteps = new List<Func<IPromise>>
			{
				() => WaitForAppLaunched(allSeldeTra.CommunityChallengeApp)
					.Then(() => ShowDialogue("challenge_1")),

				() => WaitForAppLaunched(allSeldeTra.CommunityChallengeApp)
					.Then(() => ShowDialogue("challenge_2")),
			};
		}

		public class Factory : Factory<CommunityGameTutorialSequence> { }
	}
}
