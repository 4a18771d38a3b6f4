using System.Collections.Generic;
using CalvaVan.Common;
using CalvaVan.Common.Signals;
using CalvaVan.SeldeTra;
using SeldeTra.RewardOverlay;
using CalvaVan.Utils;
using RSG;
using UnityEngine;
using Zenject;
using CalvaVan;
using CalvaVan.HomeOverlay;

namespace SeldeTra.Tutorial
{
    public partial class IntroTutorialSequence : BaseTutorialSequence
    {
        public class Factory : Factory<TutorialController, IntroTutorialSequence> { }

        private readonly TutorialController _tutorialController;
        private readonly TutorialProgress _tutorialProgress;
        private readonly RewardController _rewardController;
        private readonly PlayerJobStartedSignal _playerJobStartedSignal;
        private readonly SwordDetailsViewedSignal _swordDetailsViewedSignal;
        private readonly RewardViewedSignal _rewardViewedSignal;
        private readonly AllSeldeTra _allSeldeTra;

        [Inject]
        public IntroTutorialSequence(
            TutorialController tutorialController,
            TutorialProgress tutorialProgress,
            RewardController rewardController,
            PlayerJobStartedSignal playerJobStartedSignal,
            SwordDetailsViewedSignal swordDetailsViewedSignal,
            RewardViewedSignal rewardViewedSignal,
            AllSeldeTra allSeldeTra,
            ShowHomeButtonIndicatorSignal.Trigger homeIndicatorTrigger)
        {
            _tutorialController = tutorialController;
            _tutorialProgress = tutorialProgress;
            _rewardController = rewardController;
            _playerJobStartedSignal = playerJobStartedSignal;
            _swordDetailsViewedSignal = swordDetailsViewedSignal;
            _rewardViewedSignal = rewardViewedSignal;
            _allSeldeTra = allSeldeTra;
            
            _sequenceSteps = new List<System.Func<IPromise>>
            {
                () => PlayIntro().Then(() => ShowDialogue("homescreen_1")), // homescreen

                () => WaitForAppLaunched(allSeldeTra.ForHireApp)
                .Then(() => ShowDialogue("jobs_myjobs_1")),
                
                () => WaitForJobStarted()
                .Then((id) => ShowDialogue("home_button"))    
                .Then(() => { homeIndicatorTrigger.Fire(true); } )

                ,() => WaitForSwords().Then(() => ShowDialogue("tutorial_2")),

                () => WaitForSwordDetailsViewed()
                .Then((sword) => ShowDialogue("tutorial_3"))
                .Then(() => { homeIndicatorTrigger.Fire(true); } )
                ,

                () => WaitForJobs().Then(() => ShowDialogue("tutorial_5")),                

                () => WaitForRewardViewed()
                .Then((id) => ShowDialogue("tutorial_6")),

                () => PlayOutro()
            };
        }

        public override IPromise Start()
        {
            if (_tutorialController.HasCompletedTutorialJob)
                _tutorialProgress.SetProgress(this, _sequenceSteps.Count);

            return base.Start();
        }

        private IPromise WaitForSwords()
        {
            var promise = WaitForAppLaunched(_allSeldeTra.SwordCollectionApp);
            
            System.Action<SeldeTraSettings> showHomeDialogue = (SeldeTraSettings app) =>
            {
                if (app == _allSeldeTra.LaunchApp)
                    ShowDialogue("tutorial_1");
            };

            _quavaVioDidLaunchSignal.Event += showHomeDialogue;
            promise.Finally(() => { _quavaVioDidLaunchSignal.Event -= showHomeDialogue; });

            return promise;
        }

        private IPromise WaitForJobs()
        {
            var promise = WaitForAppLaunched(_allSeldeTra.ForHireApp);
            
            System.Action<SeldeTraSettings> showHomeDialogue = (SeldeTraSettings app) =>
            {
                if (app == _allSeldeTra.LaunchApp)
                    ShowDialogue("tutorial_4");
            };

            _quavaVioDidLaunchSignal.Event += showHomeDialogue;
            promise.Finally(() => { _quavaVioDidLaunchSignal.Event -= showHomeDialogue; });
            return promise;
        }

        private IPromise PlayIntro()
        {
#if UNITY_IOS
            Handheld.PlayFullScreenMovie("1048-375_Calvavan_Intro_MM CALVAVAN 8.1.16_01.mp4", Color.black, FullScreenMovieControlMode.CancelOnInput);
#endif
            return Promise.Resolved();
        }

        private IPromise PlayOutro()
        {
            var promise = _rewardController.WaitUntilOverlayIsClosed();
            promise.Done(() =>
            {
#if UNITY_IOS
                Handheld.PlayFullScreenMovie("1048-376_Calvavan_Outro_FULLRES.mp4", Color.black, FullScreenMovieControlMode.CancelOnInput);
#endif
            });
             
            return promise;
        }
    }
}
