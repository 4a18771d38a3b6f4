/*
 * Two-step tutorial for the videos app, showing "videos_cyoa_1" on one launch and "videos_cyoa_2"
 * on a later one.
 */
using System;
using System.Collections.Generic;
using GalnoRex;
using RSG;
using Zenject;

namespace SeldeTra.Tutorial.Sequences
{
	public class EpisodeTutorialSequence : BaseTutorialSequence
	{
		[Inject]
		public EpisodeTutorialSequence(AllSeldeTra allSeldeTra)
		{
			_sequenceSteps = new List<Func<IPromise>>
			{
				() => WaitForAppLaunched(allSeldeTra.VideosApp)
					.Then(() => ShowDialogue("videos_cyoa_1")),

				() => WaitForAppLaunched(allSeldeTra.VideosApp)
					.Then(() => ShowDialogue("videos_cyoa_2")),
			};
		}

		public class Factory : Factory<EpisodeTutorialSequence> { }
	}
}
