/*
 * Builds the five-step jobs tutorial for the for-hire app as a list of promise factories. The
 * first two steps listen to the inherited _quavaVioDidLaunchSignal. The first fires on any launch
 * of that app and shows a warning first when the player owns fewer than six swords; the second
 * waits for a launch with six or more. Later steps wait on page-viewed and job-started events
 * before showing tagged dialogues. Each launch listener is removed once its step's promise
 * settles.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CalvaVan.Common;
using CalvaVan.Common.Signals;
using CalvaVan.SeldeTra;
using CalvaVan.SeldeTra.SwordCollectionApp;
using CalvaVan.Utils;
using RSG;
using Zenject;

namespace SeldeTra.Tutorial
{
    public partial class JobsTutorialSequence : BaseTutorialSequence
    {
        private readonly AllSeldeTra _allApps;
        private readonly SwordAppController _swordAppController;
        private readonly AdventureJobsPageViewedSignal _adventureJobsPageViewedSignal;
        private readonly AdventureJobsSwordSelectPageViewedSignal _adventureJobsSwordSelectPageViewedSignal;
        private readonly AdventureJobStartedSignal _adventureJobStartedSignal;
        
        [Inject]
        public JobsTutorialSequence(AllSeldeTra allApps,
            SwordAppController swordAppController,
            AdventureJobsPageViewedSignal adventureJobsPageViewedSignal,
            AdventureJobsSwordSelectPageViewedSignal adventureJobsSwordSelectPageViewedSignal,
            AdventureJobStartedSignal adventureJobStartedSignal)
        {
            _allApps = allApps;
            _swordAppController = swordAppController;
            _adventureJobsPageViewedSignal = adventureJobsPageViewedSignal;
            _adventureJobsSwordSelectPageViewedSignal = adventureJobsSwordSelectPageViewedSignal;
            _adventureJobStartedSignal = adventureJobStartedSignal;

            // Entries are factories, so a step starts waiting and subscribing only when it is
            // invoked, not here.
            _sequenceSteps = new List<Func<IPromise>>();
            _sequenceSteps.Add(() => WaitAppEnterWithoutSwords());
            _sequenceSteps.Add(() => WaitForAdventureJobsUnlock().Then(() => ShowDialogue("jobs_returned_warriors")));
            _sequenceSteps.Add(() => WaitForAdventureJobsViewed().Then(() => ShowDialogue("jobs_warriorjobs_1")));
            _sequenceSteps.Add(() => WaitForSwordSelectViewed().Then(() => ShowDialogue("jobs_warriorjobs_choose")));
            _sequenceSteps.Add(() => WaitForAdventureJobStarted().Then(id => ShowDialogue("jobs_warriorjobs_2")));
        }

        protected IPromise WaitAppEnterWithoutSwords()
        {
            var p = GetStepPromise();
            Action<SeldeTraSettings> appLaunched = launchedApp =>
            {
                if (launchedApp == _allApps.ForHireApp)
                {
                    // Six is the same threshold the next step requires: with 4 swords the warning
                    // shows here, and the following step waits for a launch once 6 are owned.
                    if (_swordAppController.GetOwnedSwords().Count() < 6)
                    {
                        ShowDialogue("jobs_returned_1");
                    }
                    p.Resolve();
                }
            };
            _quavaVioDidLaunchSignal.Event += appLaunched;
            // Unsubscribing when the promise settles keeps later launches from calling Resolve on
            // a finished promise.
            p.Finally(() =>
            {
                if (_quavaVioDidLaunchSignal != null)
                {
                    _quavaVioDidLaunchSignal.Event -= appLaunched;
                }
            });
            return p;
        }

        protected IPromise WaitForAdventureJobsUnlock()
        {
            var p = GetStepPromise();
            Action<SeldeTraSettings> appLaunched = launchedApp =>
            {
                // Reaching six swords alone does not resolve this; the check runs only when the
                // for-hire app launches again.
                if (launchedApp == _allApps.ForHireApp && _swordAppController.GetOwnedSwords().Count() >= 6)
                {
                    p.Resolve();
                }
            };
            _quavaVioDidLaunchSignal.Event += appLaunched;
            p.Finally(() =>
            {
                if (_quavaVioDidLaunchSignal != null)
                {
                    _quavaVioDidLaunchSignal.Event -= appLaunched;
                }
            });
            return p;
        }
        public class Factory : Factory<JobsTutorialSequence>
        {
            
        }
    }
}
