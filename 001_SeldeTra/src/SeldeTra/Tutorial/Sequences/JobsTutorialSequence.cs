/*
 * Runs the adventure jobs tutorial as five promise steps driven by app-launch and page signals.
 * Opening the hire app resolves the first step, adding a warning dialogue when the player owns
 * fewer than six swords. The next step waits for a hire app launch with at least six swords. The
 * adventure jobs page, the sword select page and a started adventure job then each lead to their
 * own dialogue. Every wait subscribes a handler to a signal and removes it in Finally once its
 * step promise settles.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using RSG;
using Zenject;
using Common.Signals;
using CalvaVan.Utils;
using CalvaVan.SeldeTra.SwordCollectionApp;

namespace SeldeTra.Tutorial.Sequences
{
    public partial class JobsTutorialSequence : BaseTutorialSequence
    {
        /// <summary>
        /// App settings compared with each launched app; only the hire app entry is checked here.
        /// </summary>
        private readonly AllSeldeTra                           _allApps;
        /// <summary>
        /// Supplies the owned sword count that gates both launch steps.
        /// </summary>
        private readonly SwordAppController                    _swordAppController;

        private readonly AdventureJobsPageViewedSignal         _adventureJobsPageViewedSignal;
        private readonly AdventureJobsSwordSelectPageViewedSignal  _adventureJobsSwordSelectPageViewedSignal;
        private readonly AdventureJobStartedSignal             _adventureJobStartedSignal;
        
        [Inject]
        public JobsTutorialSequence(
            AllSeldeTra allApps,
            SwordAppController swordAppController,
            AdventureJobsPageViewedSignal adventureJobsPageViewedSignal,
            AdventureJobsSwordSelectPageViewedSignal adventureJobsSwordSelectPageViewedSignal,
            AdventureJobStartedSignal adventureJobStartedSignal
        )
        {
            _allApps                              = allApps;
            _swordAppController                   = swordAppController;

            _adventureJobsPageViewedSignal        = adventureJobsPageViewedSignal;
            _adventureJobsSwordSelectPageViewedSignal = adventureJobsSwordSelectPageViewedSignal;         
            _adventureJobStartedSignal            = adventureJobStartedSignal;

            _sequenceSteps = new List<Func<IPromise>>()
            {
                () => WaitAppEnterWithoutSwords(),
                () => WaitForAdventureJobsUnlock()
                    .Then(() => ShowDialogue("jobs_returned_warriors")),
                () => WaitForAdventureJobsViewed()
                    .Then(() => ShowDialogue("jobs_warriorjobs_1")),
                () => WaitForSwordSelectViewed()
                    .Then(() => ShowDialogue("jobs_warriorjobs_choose")),
                () => WaitForAdventureJobStarted()
                    .Then(id => ShowDialogue("jobs_warriorjobs_2")),
            };
        }

        /// <summary>
        /// Resolves on the first hire app launch whatever the sword count; launches of other apps
        /// are ignored. Example: with 4 owned swords jobs_returned_1 shows and the step resolves,
        /// with 6 it resolves without the dialogue.
        /// </summary>
        protected IPromise WaitAppEnterWithoutSwords()
        {
            Promise p = GetStepPromise();
            Action<SeldeTraSettings> action = launchedApp =>
            {
                if (launchedApp == _allApps.ForHireApp)
                {
                    var swordCount = _swordAppController.GetOwnedSwords().Count();
                    // This threshold of 6 pairs with the one in WaitForAdventureJobsUnlock;
                    // changing one without the other splits who gets the warning from who gets the
                    // unlock.
                    if (swordCount < 6)
                    {
                        ShowDialogue("jobs_returned_1");
                    }
                    p.Resolve();
                }
            };

            _quavaVioDidLaunchSignal.Event += action;

            // Drops the handler once the step settles, so later hire app launches no longer count
            // swords here.
            p.Finally(() => {
                if (_quavaVioDidLaunchSignal != null)
                {
                    _quavaVioDidLaunchSignal.Event -= action;
                }
            });
            return p;
        }

        /// <summary>
        /// Hire app launches with 5 or fewer swords are ignored and the wait goes on; the count is
        /// taken at each launch, so swords gained elsewhere only count at the next hire launch.
        /// </summary>
        protected IPromise WaitForAdventureJobsUnlock()
        {
            Promise p = GetStepPromise();
            Action<SeldeTraSettings> action = launchedApp =>
            {
                if (launchedApp == _allApps.ForHireApp && _swordAppController.GetOwnedSwords().Count() >= 6)
                {
                    p.Resolve();
                }
            };

            _quavaVioDidLaunchSignal.Event += action;
            p.Finally(() => {
                if (_quavaVioDidLaunchSignal != null)
                {
                    _quavaVioDidLaunchSignal.Event -= action;
                }
            });
            return p;
        }

        /// <summary>
        /// Resolves on the first adventure jobs page view after subscribing; views before this call
        /// are not seen.
        /// </summary>
        protected IPromise WaitForAdventureJobsViewed()
        {
            Promise p = GetStepPromise();
            Action action = () => p.Resolve();

            _adventureJobsPageViewedSignal.Event += action;
            p.Finally(() => _adventureJobsPageViewedSignal.Event -= action);
            return p;
        }

        /// <summary>
        /// Like WaitForAdventureJobsViewed, for the sword select page.
        /// </summary>
        protected IPromise WaitForSwordSelectViewed()
        {
            Promise p = GetStepPromise();
            Action action = () => p.Resolve();

            _adventureJobsSwordSelectPageViewedSignal.Event += action;
            p.Finally(() => _adventureJobsSwordSelectPageViewedSignal.Event -= action);
            return p;
        }

        /// <summary>
        /// Resolves with the id of the first adventure job started after the step begins.
        /// </summary>
        protected IPromise<uint> WaitForAdventureJobStarted()
        {
            Promise<uint> p = GetStepPromise<uint>();
            Action<uint> action = id => p.Resolve(id);

            _adventureJobStartedSignal.Event += action;
            p.Finally(() => _adventureJobStartedSignal.Event -= action);
            return p;
        }

        /// <summary>
        /// new hides the inherited Factory with a parameterless Zenject factory for this sequence.
        /// </summary>
        public new class Factory : Factory<JobsTutorialSequence>
        {}
    }
}
