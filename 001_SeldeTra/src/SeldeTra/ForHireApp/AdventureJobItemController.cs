/*
 * Per-job controller created by a Zenject factory from an AdventureJob, living on the same prefab
 * as AdventureJobItemView. It turns the card's actions into calls to AdventureJobController and
 * overlays on ForHireMainView. Selecting a job either starts sword selection or first asks to stop
 * the job already running. Stopping, and shortening by watching an ad or paying credits, work the
 * same way. At injection it builds one reward view per job reward, which the view later parents,
 * and it answers the view's questions about active swords and shorten price.
 */
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using Common.Content;
using Common.Repositories;
using Common.User;
using GalnoRex;
using CalvaVan.Utils;
using Miteza.Analytics;
using UnityEngine;
using UnityEngine.SceneManagement;
using Zenject;

namespace SeldeTra.ForHireApp
{
    public class AdventureJobItemController : MonoBehaviour
    {
        /// <summary>
        /// Bound in ForHireInstaller to instantiate the item prefab and pass the job as Construct's
        /// first argument.
        /// </summary>
        public class Factory : Factory<AdventureJob, AdventureJobItemController>
        {
        }

        private PlayerController _playerController;
        private AdventureJobController _adventureJobController;
        private ForHireMainView _mainView;
        private SwordSelectionView _swordSelectionView;
        private SwordRepository _swordRepository;
        private ContentUpdatedSignal _contentUpdatedSignal;

        private AdController _adController;
        
        private AppPageSignal.Trigger _appPageTrigger;

        private AdventureJobItemView _view;

        public AdventureJob AdventureJob { get; private set; }
        public GameObject[] RewardContentView { get; private set; }

        [SuppressMessage("ReSharper", "UnusedParameter.Local")]
        [Inject]
        public void Construct(
            AdventureJob adventureJob,
            AdventureJobController adventureJobController,
            ForHireMainView mainView,
            SwordSelectionView swordSelectionView,
            SwordRepository swordRepository,
            ContentUpdatedSignal contentUpdatedSignal,
            AdController adController,
            Common.Download.ImageDownloadSpinner downloadSpinner,
            SeldeTra.DailyRewardApp.DailyRewardRewardFactory rewardFactory,
            PlayerController playerController,
            AppPageSignal.Trigger appPageTrigger)
        {
            _mainView = mainView;
            _adController = adController;
            AdventureJob = adventureJob;

            // One reward view per reward, built during injection so they exist before
            // AdventureJobItemView.Start reads RewardContentView.
            RewardContentView = new GameObject[adventureJob.Rewards.Count];
            for (int i = 0; i < AdventureJob.Rewards.Count; i++)
            {
                RewardContentView[i] = rewardFactory.GetContentView(AdventureJob.Rewards[i]);
            }

            _appPageTrigger = appPageTrigger;

            _playerController = playerController;
            _adventureJobController = adventureJobController;

            _swordSelectionView = swordSelectionView;
            _swordRepository = swordRepository;

            _contentUpdatedSignal = contentUpdatedSignal;
        }

        private void Start()
        {
            // Paired with OnDestroy; _view is fetched here, so ShortenJobWithAd depends on Start
            // having run.
            _contentUpdatedSignal.Event += UpdateContent;
            _view = GetComponent<AdventureJobItemView>();
        }

        private void OnDestroy()
        {
            _contentUpdatedSignal.Event -= UpdateContent;
        }

        public void HideOverlays()
        {
            _mainView.HideOverlays();
        }

        public void SelectJob()
        {
            // Only one job runs at a time: if another is active, the overlay confirms stopping all
            // active jobs, and this job starts once those stops resolve.
            if (_adventureJobController.IsAnyJobActive())
            {
                AdventureJob activeJob = _adventureJobController.GetActiveJob();
                // IsAnyJobActive has already cancelled a first active game that has no repository
                // job, so GetActiveJob finds a job here.
                _mainView.ShowStopJobOverlay(activeJob.Name, () => { _adventureJobController.StopAllActiveJobs().Done(StartJob); });
            }
            else
            {
                StartJob();
            }
        }

        public void ShowStopJobOverlay()
        {
            _mainView.ShowStopJobOverlay(AdventureJob.Name, StopJob);
        }

        public void ShowShortenJobOverlay()
        {
            _mainView.ShowShortenJobOverlay(PriceToShorten(), ShortenJobWithCredit);
        }

        public void StartJob()
        {
            _mainView.ShowSwordOverlay();

            // Track page
            _appPageTrigger.Fire(string.Format("ctn:calvavan:active job:{0}:choose swords", AdventureJob.Name), AnalyticsSection.jobs, AnalyticsSubSection.active_job);

            // The selection resolves with the chosen swords; the job is started only when exactly
            // two were picked, otherwise only the header is shown again.
            _swordSelectionView.SelectSwords(AdventureJob).WithName("SelectingSwords").Done(swords =>
            {
                _mainView.ShowHeader();

                if (swords.Length == 2)
                {
                    _adventureJobController.StartJob(AdventureJob, swords).WithName("StartAdventureJob").Done();
                }
            });
        }

        public void StopJob()
        {
            _adventureJobController.StopJob(AdventureJob).Done();
        }

        public void ShortenJobWithAd()
        {
            // The button is disabled while the ad plays and is re-enabled in the success branch,
            // right after the shorten request is sent rather than when it resolves.
            _view.AdButton.interactable = false;
            _adController.ShowVideoAd(AdController.AdType.Default).Done(succes =>
            {
                if (succes)
                {
                    _adventureJobController.ShortenJobWithAd(AdventureJob).Done(() =>
                    {
                        MeResponseVO.State.TimeGames.ActiveTimeGame job = _adventureJobController.GetJobState(AdventureJob);
                        if (job != null)
                        {
                            _view.UpdateVisuals();
                        }
                    });
                    _view.AdButton.interactable = true;
                }
            });
        }

        public void ShortenJobWithCredit()
        {
            _adventureJobController.ShortenJobWithCredit(AdventureJob).WithName("ShortenJobWithCredit").Done(() =>
            {
                MeResponseVO.State.TimeGames.ActiveTimeGame job = _adventureJobController.GetJobState(AdventureJob);
                if (job != null)
                {
                    // The shorten count is raised locally so PriceToShorten doubles without
                    // waiting for fresh state; the ad path does not do this.
                    job.timesShortened++;
                    GetComponent<AdventureJobItemView>().UpdateVisuals();
                }
            });
        }

        private void UpdateContent(uint id)
        {
            // Updates for other jobs are ignored; for this job, finish times are recomputed for
            // every active game.
            if (AdventureJob.Id != id)
            {
                return;
            }

            _adventureJobController.UpdateJobTimes();
        }

        public Sword[] ActiveSwords()
        {
            // Returns null until injection has run.
            if(_adventureJobController == null)
            {
                return null;
            }
            MeResponseVO.State.TimeGames.ActiveTimeGame job = _adventureJobController.GetJobState(AdventureJob);
            

            if (job == null || job.swordIds == null)
            {
                return null;
            }

            // Maps stored ids to repository swords in order; the view uses index 0 and index 1.
            return job.swordIds.Select(id => _swordRepository.GetSwordById(id)).ToArray();
        }

        public float PriceToShorten()
        {
            MeResponseVO.State.TimeGames.ActiveTimeGame job = _adventureJobController.GetJobState(AdventureJob);

            if (job == null)
            {
                // With no active game, MaxValue makes CanShortenWithCredits false.
                return float.MaxValue;
            }

            // Cost doubles with each shorten: 0 shortens gives 200, 1 gives 400, 2 gives 800.
            return 200f*Mathf.Pow(2,job.timesShortened);
        }

        public bool CanShortenWithCredits()
        {
            return _playerController.GetCredits() >= PriceToShorten();
        }
    }
}
