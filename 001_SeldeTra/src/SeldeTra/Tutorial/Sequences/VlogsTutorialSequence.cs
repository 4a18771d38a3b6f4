/*
 * Shows the videos_vlogs_1 dialogue in a one-step tutorial once the vlogs page is viewed.
 */
using System;
using System.Collections.Generic;
using Zenject;
using RSG;
using Common.Signals;

namespace SeldeTra.Tutorial.Sequences
{
    public partial class VlogsTutorialSequence : BaseTutorialSequence
    {
        private readonly VlogsPageViewedSignal _vlogsPageViewedSignal;

        [Inject]
        public VlogsTutorialSequence
        (
            VlogsPageViewedSignal vlogsPageViewedSignal
        )
        {
            _vlogsPageViewedSignal = vlogsPageViewedSignal;

            _sequenceSteps = new List<Func<IPromise>>()
            {
                () => WaitForVlogPageViewed()
                    .Then(() => ShowDialogue("videos_vlogs_1")),
            };
        }

        /// <summary>
        /// Resolves on the next vlogs page view; Finally removes the subscription when the step
        /// settles, skipping the removal if the signal field is null.
        /// </summary>
        private IPromise WaitForVlogPageViewed()
        {
            var p = GetStepPromise();
            Action act = () => p.Resolve();
            _vlogsPageViewedSignal.Event += act;
            p.Finally(() => { if (_vlogsPageViewedSignal != null) _vlogsPageViewedSignal.Event -= act; });
            return p;
        }

        public new class Factory : Factory<VlogsTutorialSequence>
        {}
    }
}
