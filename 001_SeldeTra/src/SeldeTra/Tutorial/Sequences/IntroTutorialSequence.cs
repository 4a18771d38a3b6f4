/*
 * Runs the opening tutorial as eight promise steps. The first and last steps play full-screen
 * videos: intro after the launch app opens, outro at the end. The steps in between show dialogues
 * tied to opening the hire and sword apps, starting a job and viewing sword details and rewards.
 * Each video step first covers the screen with the black screen, then fetches the backend config
 * to build the video address. It plays the clip named in the tutorial video repository and hides
 * the cover 0.2 seconds later. A player who already finished the tutorial job gets progress set to
 * the step count before the base start runs.
 */
using System;
using System.Collections.Generic;
using Zenject;
using RSG;
using Common.Repositories;
using Common.Content;
using UnityEngine;
using DG.Tweening;
using Common.Signals;
using CalvaVan.Utils;
using Common.User;

namespace SeldeTra.Tutorial.Sequences
{
    public partial class IntroTutorialSequence : BaseTutorialSequence
    {
        /// <summary>
        /// Read in Start to decide whether progress jumps straight to the step count.
        /// </summary>
        private readonly TutorialController       _tutorialController;
        private readonly TutorialProgress         _tutorialProgress;

        private readonly GalnoRex.BackendService   _backendService;
        private readonly TutorialVideoRepository  _tutorialVideoRepository;

        private readonly PlayerJobStartedSignal   _playerJobStartedSignal;
        private readonly SwordDetailsViewedSignal _swordDetailsViewedSignal;
        private readonly RewardViewedSignal       _rewardViewedSignal;

        private readonly AllSeldeTra              _allSeldeTra;
        /// <summary>
        /// Cover shown by PrepareVideo and hidden after each video; the constructor turns it off so
        /// it stays hidden until the first video step.
        /// </summary>
        private readonly GameObject               _blackScreen;

        [Inject]
        public IntroTutorialSequence
        (
            TutorialController         tutorialController,
            TutorialProgress           tutorialProgress,
            GalnoRex.BackendService     backendService,
            TutorialVideoRepository    tutorialVideoRepository,
            PlayerJobStartedSignal     playerJobStartedSignal,
            SwordDetailsViewedSignal   swordDetailsViewedSignal,
            RewardViewedSignal         rewardViewedSignal,
            AllSeldeTra                allSeldeTra,
            HomeOverlay.ShowHomeButtonIndicatorSignal.Trigger homeIndicatorTrigger,
            GameObject                 blackScreen
        )
        {
            _tutorialController       = tutorialController;
            _tutorialProgress         = tutorialProgress;

            _backendService           = backendService;
            _tutorialVideoRepository  = tutorialVideoRepository;

            _playerJobStartedSignal   = playerJobStartedSignal;
            _swordDetailsViewedSignal = swordDetailsViewedSignal;
            _rewardViewedSignal       = rewardViewedSignal;

            _allSeldeTra              = allSeldeTra;
            _blackScreen              = blackScreen;
            _blackScreen.SetActive(false);

            // The steps close over the constructor's allSeldeTra and homeIndicatorTrigger; the
            // trigger is not kept in a field, so only these lambdas fire it, with true, after the
            // home_button and tutorial_3 dialogues.
            _sequenceSteps = new List<Func<IPromise>>()
            {
                () => PrepareVideo()
                    .Then(() => WaitForAppLaunched(allSeldeTra.LaunchApp))
                    .Then(() => PlayIntro())
                    .Then(() => ShowDialogue("homescreen_1")),
                () => WaitForAppLaunched(allSeldeTra.ForHireApp)
                    .Then(() => ShowDialogue("jobs_myjobs_1")),
                () => WaitForJobStarted()
                    .Then(id => ShowDialogue("home_button"))
                    .Then(() => {homeIndicatorTrigger.Fire(true);}),
                () => WaitForSwords()
                    .Then(()  => ShowDialogue("tutorial_2")),
                () => WaitForSwordDetailsViewed()
                    .Then(sword => ShowDialogue("tutorial_3"))
                    .Then(() => {homeIndicatorTrigger.Fire(true);}),
                () => WaitForJobs()
                    .Then(() => ShowDialogue("tutorial_5")),
                () => WaitForRewardViewed()
                    .Then(id => ShowDialogue("tutorial_6")),
                () => PrepareVideo()
                    .Then(() => PlayOutro())
            };
        }

        /// <summary>
        /// For a player whose tutorial job is done, progress is set to the full step count (8
        /// here); the base start runs in both cases.
        /// </summary>
        public override IPromise Start()
        {
            if (_tutorialController.HasCompletedTutorialJob)
            {
                _tutorialProgress.SetProgress(this, _sequenceSteps.Count);
            }
            return base.Start();
        }

        /// <summary>
        /// Resolves when the sword collection app launches; until then every launch of the launch
        /// app shows tutorial_1, so going home without opening the swords repeats the hint.
        /// </summary>
        private IPromise WaitForSwords()
        {
            Action<SeldeTraSettings> showHomeDialogue = app =>
            {
                if (app == _allSeldeTra.LaunchApp)
                {
                    ShowDialogue("tutorial_1");
                }
            };

            IPromise promise = WaitForAppLaunched(_allSeldeTra.SwordCollectionApp);
            _quavaVioDidLaunchSignal.Event += showHomeDialogue;
            // Finally runs on resolve or reject, so the home hint handler is removed however the
            // wait ends.
            promise.Finally(() => {
                _quavaVioDidLaunchSignal.Event -= showHomeDialogue;
            });

            return promise;
        }

        /// <summary>
        /// Same pattern as WaitForSwords, but waiting for the hire app and repeating tutorial_4 on
        /// each launch-app launch in the meantime.
        /// </summary>
        private IPromise WaitForJobs()
        {
            Action<SeldeTraSettings> showHomeDialogue = app =>
            {
                if (app == _allSeldeTra.LaunchApp)
                {
                    ShowDialogue("tutorial_4");
                }
            };

            IPromise promise = WaitForAppLaunched(_allSeldeTra.ForHireApp);
            _quavaVioDidLaunchSignal.Event += showHomeDialogue;
            promise.Finally(() => {
                _quavaVioDidLaunchSignal.Event -= showHomeDialogue;
            });

            return promise;
        }

        /// <summary>
        /// Covers the screen ahead of a video and resolves immediately.
        /// </summary>
        private IPromise PrepareVideo()
        {
            _blackScreen.SetActive(true);
            return Promise.Resolved();
        }

        /// <summary>
        /// The returned promise resolves only inside the backend config callback, 0.2 seconds after
        /// the video call returns. It is resolved before the black screen is hidden.
        /// </summary>
        private IPromise PlayIntro()
        {
            Promise p = new Promise();
            _backendService.GetBackendConfig().Then((cfg) => {
                PlayVideo(cfg.Urls.base_url_uploads + "video/", "start");
                DOVirtual.DelayedCall(0.2f, () => {
                    p.Resolve();
                    _blackScreen.SetActive(false);
                });
            });

            return p;
        }

        /// <summary>
        /// Mirrors PlayIntro with the clip named end; as the last step, its delay also hides the
        /// cover PrepareVideo showed.
        /// </summary>
        private IPromise PlayOutro()
        {
            Promise p = new Promise();
            _backendService.GetBackendConfig().Then((cfg) => {
                PlayVideo(cfg.Urls.base_url_uploads + "video/", "end");
                DOVirtual.DelayedCall(0.2f, () => {
                    p.Resolve();
                    _blackScreen.SetActive(false);
                });  
            });

            return p;
        }

        /// <summary>
        /// Joins basepath with the repository entry's Url. For an uploads base B, the callers pass
        /// B + "video/", so a clip with Url start.mp4 plays from B/video/start.mp4. The movie fills
        /// the screen keeping aspect, on black, with controls hidden.
        /// </summary>
        private void PlayVideo(string basepath, string name)
        {
            var currentTutorialIntroVideo = _tutorialVideoRepository.GetTutorialVideo(name);
            var videoUrlPath = basepath + currentTutorialIntroVideo.Url;
            Handheld.PlayFullScreenMovie(videoUrlPath, Color.black, FullScreenMovieControlMode.Hidden, FullScreenMovieScalingMode.AspectFill);
        }

        /// <summary>
        /// Zenject factory whose Create takes a TutorialController argument.
        /// </summary>
        public class Factory : Factory<TutorialController, IntroTutorialSequence>
        {
        }
    }
}
