/*
 * Drives the pages of the episode listener screen: wait, start, listen, success, failure and
 * reward. A cooldown on the screen's own id gates when a new listen may begin. On success the view
 * sets that cooldown and the episode's own cooldown, then shows the reward page after two seconds.
 * Collecting the reward goes through the controller, and the buttons stay disabled until the
 * reward overlay closes. Two or more failures in a row fire the home-button indicator.
 */
using Common;
using Common.Content;
using Common.Download;
using Common.RewardOverlay;
using DG.Tweening;
using HomeOverlay;
using CalvaVan.UI;
using RSG;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace SeldeTra.EpisodeListenerApp
{
    public class EpisodeListenerMainView : MonoBehaviour
    {
        /// <summary>
        /// Cooldown id for this screen itself; episode cooldowns use the episode's Id instead.
        /// </summary>
        private const uint _cooldownId = 3u;
        
        [SerializeField] private Animator _grupAnimator;
        [SerializeField] private PageGroup _pageGroup;

        [SerializeField] private Page _startPage;
        [SerializeField] private Page _listenPage;
        [SerializeField] private Page _successPage;
        [SerializeField] private Page _failedPage;
        [SerializeField] private Page _rewardPage;
        [SerializeField] private Page _waitPage;

        [SerializeField] private CountDown _countdown;
        [SerializeField] private RawImage _episodeThumbnail;

        private EpisodeListenerController _controller;
        private ImageDownloadSpinner _imageDownloader;
        private CooldownController _cooldownController;
        private RewardController _rewardController;
        private int _failedSequence;
        private ShowHomeButtonIndicatorSignal.Trigger _homeIndicatorTrigger;
        private SoundManager _soundManager;

        [Inject]
        private void Construct(EpisodeListenerController controller, ImageDownloadSpinner imageDownloader, CooldownController cooldownController, RewardController rewardController,
            ShowHomeButtonIndicatorSignal.Trigger homeIndicatorTrigger, SoundManager soundManager)
        {
            _controller = controller;
            _imageDownloader = imageDownloader;
            _cooldownController = cooldownController;
            _rewardController = rewardController;
            _homeIndicatorTrigger = homeIndicatorTrigger;
            _soundManager = soundManager;
        }

        private void Start()
        {
            // If a cooldown is still running, the view shows the wait page with a countdown
            // instead of listening straight away.
            var duration = _cooldownController.GetDuration(_cooldownId);
            if (duration > 0)
            {
                ShowWaitPage();
                _countdown.SetCountdown(duration, null);
            }
            else
            {
                ShowListenPage();
            }
            _soundManager.CrossFadeMusic(null, true, 2f);
        }

        public void OnCooldownReady(uint id)
        {
            // Leaves the wait page only when this screen's own cooldown ends. Other ids, or any
            // other current page, are ignored.
            if(id == _cooldownId && _pageGroup.CurrentPage == _waitPage)
                ShowStartPage();
        }
        
        public void DisableButtons(bool value)
        {
           GetComponent<CanvasGroup>().interactable = !value;
        }
        
        public void ShowStartPage()
        {
            // The cooldown is checked again, so calling this while it still runs falls back to the
            // wait page.
            var duration = _cooldownController.GetDuration(_cooldownId);
            if (duration > 0)
            {
                ShowWaitPage();
                _countdown.SetCountdown(duration, null);
            }
            else
            {
                _pageGroup.SetCurrentPage(_startPage);
                _grupAnimator.SetTrigger("TryAgain");
            }
        }

        public void ShowListenPage()
        {
            _pageGroup.SetCurrentPage(_listenPage);
            _grupAnimator.SetTrigger("Listen");
            _homeIndicatorTrigger.Fire(false);
        }

        public void ShowFoundEpisode(AcrEpisode video)
        {
            _pageGroup.SetCurrentPage(_successPage);
            _grupAnimator.SetTrigger("Success");
            // A success resets the run of failures counted by ShowFailedPage.
            _failedSequence = 0;
            
            _imageDownloader.DownloadTo(video.Image, _episodeThumbnail);
            _cooldownController.SetCooldown(_cooldownId, 60);
            // The episode's own cooldown defaults to 86400 when it has none, in the same unit as
            // the screen's 60.
            _cooldownController.SetCooldown(video.Id, video.Cooldown ?? 86400);
            DOVirtual.DelayedCall(2f, ShowRewardPage);
        }
        
        public void ShowFailedPage()
        {
            _pageGroup.SetCurrentPage(_failedPage);
            _grupAnimator.SetTrigger("Fail");
            // For example, the first failure sets 1 and the second sets 2 and fires the indicator.
            // Every later failure fires it again until a success resets the count.
            _failedSequence++;
            if (_failedSequence >= 2)
            {
                _homeIndicatorTrigger.Fire(true);
            }
        }

        public void CollectReward()
        {
            // Without a detected episode nothing happens. ShowStartPage runs at once without
            // waiting for the backend, and the wait for the overlay starts only if collection
            // succeeds.
            if (_controller.HasResult())
            {
                _controller.CollectRewardFromDetectedVideo().Done(() =>
                { 
                    WaitOnRewardPromise().Done();
                });
            
                ShowStartPage();
            }
        }

        public void ShowRewardPage()
        {
            _pageGroup.SetCurrentPage(_rewardPage);
            _grupAnimator.SetTrigger("Hide");
        }

        private void ShowWaitPage()
        {
            _pageGroup.SetCurrentPage(_waitPage);
            _grupAnimator.SetTrigger("TryAgain");
        }

        private IPromise WaitOnRewardPromise()
        {
            // Buttons are disabled until the reward overlay reports it has closed.
            DisableButtons(true);
            var p = new Promise();
            _rewardController.WaitUntilOverlayIsClosed().Done(p.Resolve);
            p.Done(() => DisableButtons(false));
            return p;
        }

        private void OnDestroy()
        {
            // An episode that was detected but not collected when the view goes away is still
            // claimed.
            if(_controller.HasResult())
                _controller.GetReward();
        }
    }
}
