/*
 * Drives the reward overlay as a loop over rewards supplied by the reward controller. While
 * enabled, it listens to the controller's six reward events. Each handler switches the page group
 * to the matching page, hands the reward to a view and reports the reward as viewed. When the
 * view's promise resolves, ShowNextReward hides all pages and asks the controller for the next
 * reward. The sound manager's content-playing flag stays true for as long as the overlay is
 * enabled.
 */
using System.Linq;
using DG.Tweening;
using Localization;
using static GalnoRex.EventsResponseVO.Event;
using SeldeTra.RewardsApp.RewardViews;
using CalvaVan.UI;
using RSG;
using UnityEngine;
using Zenject;
using Common.RewardOverlay;
using Common.Signals;
using static GalnoRex.MeResponseVO;
using Sword = GalnoRex.MeResponseVO.State.Sword;

namespace SeldeTra.RewardsApp
{
    public class RewardMainView : MonoBehaviour
    {

#pragma warning disable 169, 414
        // ReSharper disable ConvertToConstant.Local
        // ReSharper disable UnusedMember.Local
        // ReSharper disable NotAccessedField.Local

        [Header("Reward Pages")]
        [SerializeField] private PageGroup _rewardsPageGroup;
        /// <summary>
        /// Credits, content items and spray paint share this page and view; swords and banked
        /// swords share the sword page; chests have their own page.
        /// </summary>
        [SerializeField] private Page _rewardPage;
        [SerializeField] private RewardPageView _rewardPageView;
        [SerializeField] private Page _swordPage;
        [SerializeField] private SwordAnimationsController _swordPageView;
        [SerializeField] private Page _chestPage;
        [SerializeField] private OpenChestPageView _chestPageView;
        /// <summary>
        /// The banner is shown only for banked sword rewards. It is turned off again before regular
        /// sword rewards because both use the sword page.
        /// </summary>
        [SerializeField] private BankedRewardView _bankedRewardView;


        private RewardController _rewardController;
        private CreditsRewardView.EventFactory _creditRewardViewFactory;
        private ContentItemRewardView.EventFactory _contentItemRewardViewFactory;
        private ChestRewardView.EventFactory _chestRewardViewFactory;
        private SpraypaintRewardView.EventFactory _spraypaintRewardViewFactory;
        private RewardViewedSignal.Trigger _rewardViewedTrigger;
        private SoundManager _soundManager;

        [Inject]
        private void Construct(
            RewardController rewardController,
            CreditsRewardView.EventFactory creditsRewardViewFactory,
            ContentItemRewardView.EventFactory contentItemRewardViewFactory,
            ChestRewardView.EventFactory chestRewardViewFactory,
            SpraypaintRewardView.EventFactory spraypaintRewardViewFactory,
            RewardViewedSignal.Trigger rewardViewedTrigger,
            SoundManager soundManager)
        {
            _rewardController = rewardController;
            _creditRewardViewFactory = creditsRewardViewFactory;
            _contentItemRewardViewFactory = contentItemRewardViewFactory;
            _chestRewardViewFactory = chestRewardViewFactory;
            _spraypaintRewardViewFactory = spraypaintRewardViewFactory;
            _rewardViewedTrigger = rewardViewedTrigger;
            _soundManager = soundManager;
        }

        void OnEnable()
        {
            // The banner starts hidden on each enable, so it appears only after a banked sword
            // event.
            _bankedRewardView.SetEnabled(false);
            _rewardController.OnCredits += ShowCreditsReward;
            _rewardController.OnContentItem += ShowContentReward;
            _rewardController.OnSwordUnlock += ShowSwordReward;
            _rewardController.OnChest += ShowChestReward;
            _rewardController.OnSpraypaint += ShowSpraypaintReward;
            _rewardController.OnBankedSwordUnlock += ShowBankedSwordReward;

            // Handlers are attached before this call, so any reward raised while it runs already
            // has a listener.
            _rewardController.StartShowingRewards();

            _soundManager.ContentIsPlaying = true;
        }

        void OnDisable()
        {
            _rewardController.OnCredits -= ShowCreditsReward;
            _rewardController.OnContentItem -= ShowContentReward;
            _rewardController.OnSwordUnlock -= ShowSwordReward;
            _rewardController.OnChest -= ShowChestReward;
            _rewardController.OnSpraypaint -= ShowSpraypaintReward;
            _rewardController.OnBankedSwordUnlock -= ShowBankedSwordReward;

            _soundManager.ContentIsPlaying = false;
        }

        public void ShowNextReward()
        {
            // Kills tweens whose id is this view, then waits until every page has hidden before
            // asking for the next reward.
            DOTween.Kill(this);
            _rewardsPageGroup.HideAllPromise().Done(() => { _rewardController.TriggerNextReward(); });
        }

        private void ShowCreditsReward(CreditsData credits)
        {
            // Each handler follows the same order: select the page, create the view from its
            // factory, show it with ShowNextReward chained on completion, then fire the viewed
            // signal.
            Debug.LogFormat( "<color=#ff0>RewardCredits from stream: {0}</color>", credits );
            _rewardsPageGroup.SetCurrentPage(_rewardPage);
            var view = _creditRewardViewFactory.Create(credits);
            _rewardPageView.Show(view.gameObject).Done(ShowNextReward);
            // Credits and spray paint carry no id here, so the viewed signal gets 0.
            _rewardViewedTrigger.Fire(0);
        }

        private void ShowSwordReward(SwordUnlockData swordData)
        {
            Debug.LogFormat( "<color=#ff0>RewardSword from stream: {0}</color>", swordData );
            _bankedRewardView.SetEnabled(false);
            _rewardsPageGroup.SetCurrentPage(_swordPage);
            _swordPageView.Show(swordData).Done(ShowNextReward);
            _rewardViewedTrigger.Fire(swordData.swordId);
        }

        private void ShowBankedSwordReward(Sword bankedSword)
        {
            Debug.LogFormat("<color=#ff0><b>Banked Sword from stream: {0}</b></color>", bankedSword);
            _bankedRewardView.SetEnabled(true);
            // A banked sword reuses the regular sword page by becoming unlock data: a banked sword
            // with id 12 becomes swordId 12 with amount 1.
            _bankedRewardView.SetRewardInfo(bankedSword);
            _rewardsPageGroup.SetCurrentPage(_swordPage);

            var unlockData = new SwordUnlockData()
            {
                swordId = bankedSword.id,
                amount = 1
            };

            _swordPageView.Show(unlockData).Done(ShowNextReward);
            _rewardViewedTrigger.Fire(unlockData.swordId);
        }

        private void ShowContentReward(ContentItemUnlockData unlockData)
        {
            Debug.LogFormat( "<color=#ff0>RewardContentItem from stream: {0}</color>", unlockData );
            _rewardsPageGroup.SetCurrentPage(_rewardPage);
            var view = _contentItemRewardViewFactory.Create(unlockData);
            _rewardPageView.Show(view.gameObject).Done(ShowNextReward);
            _rewardViewedTrigger.Fire(unlockData.contentItemId);
        }

        private void ShowChestReward(RewardCollectionData chestData)
        {
            Debug.LogFormat( "<color=#ff0>RewardChest from stream: {0}</color>", chestData );
            _rewardsPageGroup.SetCurrentPage(_chestPage);
            var chestView = _chestRewardViewFactory.Create(chestData);
            // The chest page's promise resolves only after the chest is opened, or upgraded and
            // then opened, so the next reward waits for that choice.
            _chestPageView.Show(chestView.gameObject, chestData).Done(ShowNextReward);
            _rewardViewedTrigger.Fire(chestData.rewardCollectionId);

        }

        private void ShowSpraypaintReward(RewardCollectionUpgradeData upgradeData)
        {
            Debug.LogFormat("<color=#ff0>Spraypaint from stream: {0}</color>",upgradeData);
            _rewardsPageGroup.SetCurrentPage(_rewardPage);
            var view = _spraypaintRewardViewFactory.Create(upgradeData);
            _rewardPageView.Show(view.gameObject).Done(ShowNextReward);
            _rewardViewedTrigger.Fire(0);
        }
    }
}
