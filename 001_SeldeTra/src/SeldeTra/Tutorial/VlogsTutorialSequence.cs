/*
 * Single-step tutorial that shows "videos_vlogs_1" once WaitForVlogPageViewed resolves. The
 * constructor only stores the vlogs page-viewed signal and fills _sequenceSteps.
 */
using System;
using System.Collections.Generic;
using CalvaVan.Common.Signals;
using RSG;
using Zenject;

namespace SeldeTra.Tutorial
{
	public partial class VlogsTutorialSequence : BaseTutorialSequence
	{
		private readonly VlogsPageViewedSignal _vlogsPageViewedSignal;

		[Inject]
		public VlogsTutorialSequence(VlogsPageViewedSignal vlogsPageViewedSignal)
		{
			_vlogsPageViewedSignal = vlogsPageViewedSignal;

			_sequenceSteps = new List<Func<IPromise>>();
			_sequenceSteps.Add(() => WaitForVlogPageViewed().Then(() => ShowDialogue("videos_vlogs_1")));
		}
		
		public class Factory : Factory<VlogsTutorialSequence>
		{
			
		}
	}
}
