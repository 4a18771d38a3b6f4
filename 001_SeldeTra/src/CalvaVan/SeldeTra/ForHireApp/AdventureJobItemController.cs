/*
 * Per-item controller for one adventure job, created by a Zenject factory that passes in the job.
 * At construction it builds one reward content view per reward; the sibling AdventureJobItemView
 * later parents these views. User actions (select, stop, shorten by ad or by credits) go to the
 * shared adventure job controller, with confirmation through the main view's overlays. After a
 * shorten it refreshes the sibling view. Selecting while another job runs first asks to stop it,
 * and starts this job only after all active jobs have stopped.
 */
using System.Linq;
using GalnoRex.MeResponseVO.State.TimeGames;
using CalvaVan.Common;
using CalvaVan.Common.Signals;
using CalvaVan.Common.User;
using CalvaVan.SeldeTra.DailyReward;
using CalvaVan.UI;
using CalvaVan.Utils;
using UnityEngine;
using Zenject;

namespace CalvaVan.SeldeTra.ForHireApp
{
    public class AdventureJobItemController : MonoBehaviour
    {
        /// <summary>
        /// Set once in Construct from the factory argument.
        /// </summary>
        public AdventureJob AdventureJob { get; private set; }

        /// <summary>
        /// One entry per reward, in the same index order as AdventureJob.Rewards; the view reads
        /// these in its Start.
        /// </summary>
        public GameObject[] RewardContentView { get; private set; }

        private PlayerController _playerController;
        private AdventureJobController _adventureJobController;
        private ForHireMainView _mainView;
        private SwordSelectionView _swordSelectionView;
        private SwordRepository _swordRepository;
        private ContentUpdatedSignal _contentUpdatedSignal;
        private AdController _adController;
        private AppPageSignal.Trigger _appPageTrigger;

        [Inject]
        public void Construct(AdventureJob adventureJob,
            AdventureJobController adventureJobController,
            ForHireMainView mainView,
            SwordSelectionView swordSelectionView,
            SwordRepository swordRepository,
            ContentUpdatedSignal contentUpdatedSignal,
            AdController adController,
            ImageDownloadSpinner downloadSpinner,
            DailyRewardRewardFactory rewardFactory,
            PlayerController playerController,
            AppPageSignal.Trigger appPageTrigger)
        {
            _mainView = mainView;
            _adController = adController;
            AdventureJob = adventureJob;

            // Filled during injection, so the views exist before the item view's Start parents
            // them.
            RewardContentView = new GameObject[adventureJob.Rewards.Count];
            for (var i = 0; i < AdventureJob.Rewards.Count; ++i)
                RewardContentView[i] = rewardFactory.GetContentView(AdventureJob.Rewards[i]);

            _appPageTrigger = appPageTrigger;
            _playerController = playerController;
            _adventureJobController = adventureJobController;
            _swordSelectionView = swordSelectionView;
            _swordRepository = swordRepository;
            _contentUpdatedSignal = contentUpdatedSignal;
        }

        private void Start()
        {
            // Subscribed in Start and released in OnDestroy, so the handler stays live even while
            // the item is disabled.
            _contentUpdatedSignal.Event += UpdateContent;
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
            // If a job is already running, the confirm overlay names that other job, not this one.
            if (_adventureJobController.IsAnyJobActive())
            {
                AdventureJob job = _adventureJobController.GetActiveJob();
                _mainView.ShowStopJobOverlay(job.Name, () => {
                    // This job is started only once stopping has resolved; the action runs when
                    // the main view's HideJobOverlay is invoked.
                    _adventureJobController.StopAllActiveJobs().Done(StartJob);
                });
            }
            else
            {
                StartJob();
            }
        }

        public void ShowStopJobOverlay()
        {
            // Confirming the overlay calls StopJob for this item's job.
            _mainView.ShowStopJobOverlay(AdventureJob.Name, StopJob);
        }

        public void ShowShortenJobOverlay()
        {
            // The price is computed when the overlay opens; confirming the overlay spends credits
            // through ShortenJobWithCredit.
            _mainView.ShowShortenJobOverlay(PriceToShorten(), ShortenJobWithCredit);            
        }

        public void StartJob()
        {
            _mainView.ShowSwordOverlay();
            // Reports an analytics page view that includes the job name.
            _appPageTrigger.Fire($"ctn:calvavan:active job:{AdventureJob.Name}:choose swords", AnalyticsSection.jobs, AnalyticsSubSection.active_job);

            // The header is restored whatever the selection result is. The job starts only when
            // exactly two swords come back; any other count leaves it unstarted.
            _swordSelectionView.SelectSwords(AdventureJob).WithName("SelectingSwords").Done(swords => {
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
            // A failed or unwatched ad leaves the job untouched.
            _adController.ShowVideoAd().Done(succes => {
                if (succes)
                {
                    _adventureJobController.ShortenJobWithAd(AdventureJob).Done(() => {
                        ActiveTimeGame activeAdventureJob = _adventureJobController.GetJobState(AdventureJob);
                        
                        // The job might not be active when the ad finished
                        // So check for null first.
                        if (activeAdventureJob != null)
                        {
                            GetComponent<AdventureJobItemView>().UpdateVisuals();
                        }
                    });
                }
            });
        }
        
        public void ShortenJobWithCredit()
        {
            // After the shorten resolves, the job may already have ended, so the state is
            // null-checked before any update.
            _adventureJobController.ShortenJobWithCredit(AdventureJob).WithName("ShortenJobWithCredit").Done(() => {
                ActiveTimeGame job = _adventureJobController.GetJobState(AdventureJob);
                
                if(job != null)
                {
                    // Raising timesShortened on the returned state makes the next PriceToShorten
                    // double.
                    job.timesShortened++;
                    GetComponent<AdventureJobItemView>().UpdateVisuals();
                }
            });
        }        

        private void UpdateContent(uint id)
        {
            // The content signal carries a job id; updates for other jobs are ignored here.
            if (AdventureJob.Id != id) return;
                    
            _adventureJobController.UpdateJobTimes();
        }

        public Sword[] ActiveSwords()
        {
            // Returns null before injection; the view treats null as no swords to show.
            if (_adventureJobController == null) return null;
            
            ActiveTimeGame job = _adventureJobController.GetJobState(AdventureJob);

            // Null when the job has no active state or no sword ids recorded.
            if (job == null || job.swordIds == null) return null;
            
            return job.swordIds.Select(id => _swordRepository.GetSwordById(id)).ToArray();
        }

        public float PriceToShorten()
        {            
            ActiveTimeGame job = _adventureJobController.GetJobState(AdventureJob);
            // The price is 200 times 2 to the power of timesShortened: 0 gives 200, 1 gives 400, 2
            // gives 800. With no active state it returns float.MaxValue, which makes
            // CanShortenWithCredits false.
            return job == null ? float.MaxValue : 200f * Mathf.Pow(2, job.timesShortened);
        }

        public bool CanShortenWithCredits()
        {
            // Affordable when credits are at least the price; equal credits count as enough.
            return _playerController.GetCredits() >= PriceToShorten();
        }

        /// <summary>
        /// Zenject factory taking the job; ForHireInstaller binds it to the item view prefab.
        /// </summary>
        public class Factory : Factory<AdventureJob, AdventureJobItemController>
        {
        }
    }
}
