/*
 * Drives the episode-listener screen. It switches pages in a PageGroup, fires the matching
 * animator triggers, and gates new attempts behind a CooldownController entry under id 3. On start
 * it shows the wait page with a countdown while that cooldown runs, and the listen page otherwise.
 * A found episode sets a 600-unit screen cooldown and a per-episode cooldown, then shows the
 * reward page two seconds later. CollectReward asks the controller to claim the reward; once the
 * claim resolves, buttons stay disabled until the reward overlay closes. Consecutive failures are
 * counted, and from the second one on the home button indicator is shown.
 */
using DG.Tweening;
using CalvaVan.Utils;
using CalvaVan.Common;
using CalvaVan.UI;
using RSG;
using UnityEngine;
using UnityEngine.UI;
using Zenject;
using SeldeTra.RewardOverlay;
using CalvaVan.HomeOverlay;


namespace CalvaVan.SeldeTra.EpisodeListenerApp
{
    public class EpisodeListenerMainView : MonoBehaviour
    {
        /// <summary>
        /// Cooldown id for the listening screen as a whole, separate from the per-episode cooldowns
        /// keyed by episode Id.
        /// </summary>
        private const uint _cooldownId = 3u;
        [SerializeField]
        private Animator _grupAnimator;

        [SerializeField]
        private PageGroup _pageGroup;

        [SerializeField]
        private Page _startPage;

        [SerializeField]
        private Page _listenPage;

        [SerializeField]
        private Page _successPage;

        [SerializeField]
        private Page _failedPage;

        [SerializeField]
        private Page _rewardPage;

        [SerializeField]
        private Page _waitPage;

        [SerializeField]
        private CountDown _countdown;

        [SerializeField]
        private RawImage _episodeThumbnail;
        private EpisodeListenerController _controller;
        private ImageDownloadSpinner _imageDownloader;
        private CooldownController _cooldownController;
        private RewardController _rewardController;

        /// <summary>
        /// Failures since the last success; ShowFoundEpisode resets it to 0.
        /// </summary>
        private int _failedSequence;

        private ShowHomeButtonIndicatorSignal.Trigger _homeIndicatorTrigger;
        private SoundManager _soundManager;

        [Inject]
        private void Construct(EpisodeListenerController controller,
                               ImageDownloadSpinner imageDownloader,
                               CooldownController cooldownController,
                               RewardController rewardController,
                               ShowHomeButtonIndicatorSignal.Trigger homeIndicatorTrigger,
                               SoundManager soundManager)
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
            var timeRemaining = _cooldownController.GetDuration(_cooldownId);

            if (timeRemaining > 0)
            {
                ShowWaitPage();
                _countdown.SetCountdown(timeRemaining);
            }
            else
            {
                ShowListenPage();
            }
            
            _soundManager.CrossFadeMusic(null, true, 2f);
        }

        /// <summary>
        /// Reacts only while the wait page is showing; if cooldown 3 ends while another page is up,
        /// the page stays as it is.
        /// </summary>
        public void OnCooldownReady(uint id)
        {
            if (id == _cooldownId && _pageGroup.CurrentPage == _waitPage)
            {
                ShowStartPage();
            }
        }

        /// <summary>
        /// Inverts the flag onto the CanvasGroup on this object: true blocks all input and false
        /// restores it.
        /// </summary>
        public void DisableButtons(bool value)
        {
            GetComponent<CanvasGroup>().interactable = !value;
        }

        public void ShowStartPage()
        {
            // Re-checks the cooldown, so a call right after a success, as in CollectReward, lands
            // on the wait page while the 600 cooldown still runs.
            var timeRemaining = _cooldownController.GetDuration(_cooldownId);

            if (timeRemaining > 0)
            {
                ShowWaitPage();
                _countdown.SetCountdown(timeRemaining);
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

            // Hides the home button indicator while a listening attempt is running.
            _homeIndicatorTrigger.Fire(false);
        }

        public void ShowFoundEpisode(AcrEpisode video)
        {
            _pageGroup.SetCurrentPage(_successPage);
            _grupAnimator.SetTrigger("Success");
            _failedSequence = 0;
            _imageDownloader.DownloadTo(video.Image, _episodeThumbnail);
            // Starts the screen cooldown that sends later visits to the wait page.
            _cooldownController.SetCooldown(_cooldownId, 600);
            // A null Cooldown falls back to 86400. While this entry runs, TimedListener turns a
            // new match of the same episode into a WaitDay failure.
            _cooldownController.SetCooldown(video.Id, video.Cooldown ?? 86400);

            // DOTween delayed call: the reward page replaces the success page two seconds later.
            DOVirtual.DelayedCall(2f, ShowRewardPage);
        }

        public void ShowFailedPage()
        {
            _pageGroup.SetCurrentPage(_failedPage);
            _grupAnimator.SetTrigger("Fail");

            // Example: the first failure makes the count 1 and shows nothing extra. The second
            // makes it 2 and fires the indicator, and every later failure fires it again until a
            // success resets the count.
            _failedSequence++;
            if (_failedSequence >= 2)
            {
                _homeIndicatorTrigger.Fire(true);
            }
        }

        public void CollectReward()
        {
            // Without a detection the tap does nothing. The controller clears the episode as soon
            // as it sends the claim, so a second tap finds no result.
            if (_controller.HasResult())
            {
                // The view waits for the reward overlay only after the claim succeeds.
                _controller.CollectRewardFromDetectedVideo()
                    .Done(() => WaitOnRewardPromise().Done());
                // Switches pages at once, without waiting for the claim request to finish.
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

        /// <summary>
        /// Disables buttons immediately and re-enables them when RewardController reports that the
        /// overlay is closed; the returned promise resolves at that same point.
        /// </summary>
        private IPromise WaitOnRewardPromise()
        {
            DisableButtons(true);
            var promise = new Promise();
            _rewardController.WaitUntilOverlayIsClosed()
                .Done(promise.Resolve);
            promise.Done(() => DisableButtons(false));
            return promise;
        }

        private void OnDestroy()
        {
            // A detection left unclaimed when the view goes away is claimed on the way out.
            if (_controller.HasResult())
            {
                _controller.GetReward();
            }
        }
    }
}
