/*
 * Hosts the reward overlay and shows queued rewards one after another. While enabled, it
 * subscribes to RewardController's per-type events and asks the controller to start. Each handler
 * switches the page group to the matching page, builds a view for the reward data through its
 * factory, and waits on the page view's promise. When that promise resolves, ShowNextReward hides
 * every page and asks the controller for the next reward, which raises the next event. OnDisable
 * undoes the subscriptions, the overlay-visibility signal and the sound flag set in OnEnable.
 */
namespace SeldeTra.RewardOverlay
{
    using DG.Tweening;
    using CalvaVan;
    using CalvaVan.UI;
    using UnityEngine;
    using Zenject;
    using CalvaVan.Common.Signals;
    using CalvaVan.HomeOverlay;
    using CalvaVan.SeldeTra.DailyReward;
    using GalnoRex.EventsResponseVO.Event;
    using CalvaVan.Common;

    public class RewardMainView : MonoBehaviour
    {
        [SerializeField]
        Camera _rewardCamera;

        [SerializeField]
        [Header("Reward Pages")]
        PageGroup _rewardsPageGroup;

        [SerializeField]
        Page _rewardPage;
        [SerializeField]
        RewardPageView _rewardPageView;

        [SerializeField]
        Page _swordPage;
        [SerializeField]
        SwordAnimationsController _swordPageView;

        [SerializeField]
        Page _chestPage;
        [SerializeField]
        OpenChestPageView _chestPageView;

        [SerializeField]
        Page _dailyRewardPage;

        RewardController _rewardController;
        CreditsRewardView.EventFactory _creditRewardViewFactory;
        ContentItemRewardView.EventFactory _contentItemRewardViewFactory;
        ChestRewardView.EventFactory _chestRewardViewFactory;
        SpraypaintRewardView.EventFactory _spraypaintRewardViewFactory;
        DailyRewardRewardFactory _dailyRewardViewFactory;

        private RewardViewedSignal.Trigger _rewardViewedTrigger;
        private SetOverlayVisibleSignal.Trigger _overlayVisibleTrigger;
        private SoundManager _soundManager;

        [Inject]
        void Construct(
            RewardController rewardController,
            CreditsRewardView.EventFactory creditsRewardViewFactory,
            ContentItemRewardView.EventFactory contentItemRewardViewFactory,
            ChestRewardView.EventFactory chestRewardViewFactory,
            SpraypaintRewardView.EventFactory spraypaintRewardViewFactory,
            DailyRewardRewardFactory dailyRewardViewFactory,
            RewardViewedSignal.Trigger rewardViewedTrigger,
            SetOverlayVisibleSignal.Trigger overlayVisibleTrigger,
            SoundManager soundManager)
        {
            _rewardController = rewardController;
            _creditRewardViewFactory = creditsRewardViewFactory;
            _contentItemRewardViewFactory = contentItemRewardViewFactory;
            _chestRewardViewFactory = chestRewardViewFactory;
            _spraypaintRewardViewFactory = spraypaintRewardViewFactory;
            _dailyRewardViewFactory = dailyRewardViewFactory;

            _rewardViewedTrigger = rewardViewedTrigger;
            _overlayVisibleTrigger = overlayVisibleTrigger;
            _soundManager = soundManager;
        }
        
        void OnEnable()
        {
            // The visibility signal is fired with false here and with true in OnDisable,
            // bracketing the period in which rewards are shown.
            _overlayVisibleTrigger.Fire(false);

            _rewardController.OnCredits += ShowCreditsReward;
            _rewardController.OnContentItem += ShowContentReward;
            _rewardController.OnSwordUnlock += ShowSwordReward;
            _rewardController.OnChest += ShowChestReward;
            _rewardController.OnSpraypaint += ShowSpraypaintReward;
            // The handlers are attached before StartShowingRewards, so a reward raised during that
            // call already reaches them.
            _rewardController.StartShowingRewards();

            _soundManager.ContentIsPlaying = true;
        }

        void OnDisable()
        {
            // Unsubscribing mirrors OnEnable, so enabling the overlay again does not attach each
            // handler twice.
            _rewardController.OnCredits -= ShowCreditsReward;
            _rewardController.OnContentItem -= ShowContentReward;
            _rewardController.OnSwordUnlock -= ShowSwordReward;
            _rewardController.OnChest -= ShowChestReward;
            _rewardController.OnSpraypaint -= ShowSpraypaintReward;

            _overlayVisibleTrigger.Fire(true);

            _soundManager.ContentIsPlaying = false;
        }

        /// <summary>
        /// DOTween.Kill(this) removes any tweens tagged with this view. Once all pages are hidden,
        /// TriggerNextReward raises the next reward event, which lands in one of the Show handlers
        /// below and continues the chain.
        /// </summary>
        public void ShowNextReward()
        {
            DOTween.Kill(this);
            _rewardsPageGroup.HideAllPromise().Done(
                () => {
                    _rewardController.TriggerNextReward();
                }
            );
        }

        void ShowCreditsReward(CreditsData credits)
        {
            Debug.LogFormat("<color=#ff0>RewardCredits from stream: {0}</color>", credits);
            // Credits, content items and spraypaint all share _rewardPage and _rewardPageView.
            // Swords and chests use their own pages.
            _rewardsPageGroup.SetCurrentPage(_rewardPage);
            // The factory injects the credits data into the new view's Construct, which fills in
            // its own text.
            var view = _creditRewardViewFactory.Create(credits);
            _rewardPageView.Show(view.gameObject).Done(ShowNextReward);

            // Fire the viewed event. 0 for credits
            _rewardViewedTrigger.Fire(0);
        }

        void ShowSwordReward(SwordUnlockData swordData)
        {
            Debug.LogFormat("<color=#ff0>RewardSword from stream: {0}</color>", swordData);
            
            _rewardsPageGroup.SetCurrentPage(_swordPage);
            // This promise resolves only after the whole sword sequence, including its hide, has
            // finished.
            _swordPageView.Show(swordData).Done(ShowNextReward);

            _rewardViewedTrigger.Fire(swordData.swordId);
        }

        void ShowContentReward(ContentItemUnlockData unlockData)
        {
            Debug.LogFormat("<color=#ff0>RewardContentItem from stream: {0}</color>", unlockData);

            _rewardsPageGroup.SetCurrentPage(_rewardPage);
            var view = _contentItemRewardViewFactory.Create(unlockData);
            _rewardPageView.Show(view.gameObject).Done(ShowNextReward);

            _rewardViewedTrigger.Fire(unlockData.contentItemId);
        }

        void ShowChestReward(RewardCollectionData chestData)
        {
            Debug.LogFormat("<color=#ff0>RewardChest from stream: {0}</color>", chestData);
            
            _rewardsPageGroup.SetCurrentPage(_chestPage);
            var view = _chestRewardViewFactory.Create(chestData);
            // The chest page view also receives the data itself, not only the built view.
            _chestPageView.Show(view.gameObject, chestData).Done(ShowNextReward);

            _rewardViewedTrigger.Fire(chestData.rewardCollectionId);
        }

        void ShowSpraypaintReward(RewardCollectionUpgradeData upgradeData)
        {
            Debug.LogFormat("<color=#ff0>Spraypaint from stream: {0}</color>", upgradeData);
            
            _rewardsPageGroup.SetCurrentPage(_rewardPage);
            var view = _spraypaintRewardViewFactory.Create(upgradeData);
            _rewardPageView.Show(view.gameObject).Done(ShowNextReward);

            // Spraypaint reports 0, as credits do, because it has no single item id to send.
            _rewardViewedTrigger.Fire(0);
        }
    }
}
