/*
 * Registers the reward-view factories and a shared ContentLookup in the Zenject container, using
 * prefabs assigned on this asset. ContentLookup is always bound as a single instance. Each of the
 * five factories is rebound only when its prefab field is set, so an empty field leaves any
 * earlier binding in place. The spraypaint settings are rebound under the same condition as the
 * spraypaint prefab.
 */
using Common.RewardOverlay;
using static GalnoRex.EventsResponseVO.Event;
using SeldeTra;
using SeldeTra.RewardsApp.RewardViews;
using UnityEngine;
using UnityEngine.Assertions;
using Zenject;

namespace Common.RewardOverlay.Installers
{
    [CreateAssetMenu(fileName = "RewardGlobalInstaller", menuName = "Installers/RewardspGlobalInstaller")]
    public class RewardGlobalInstaller : ScriptableObjectInstaller
    {
        /// <summary>
        /// Each prefab below feeds the factory for its own type; a null entry skips that factory
        /// entirely.
        /// </summary>
        [SerializeField] private CreditsRewardView _creditsRewardView;
        [SerializeField] private SwordRewardView _swordRewardView;
        [SerializeField] private ContentItemRewardView _contentItemRewardView;
        [SerializeField] private ChestRewardView _chestRewardView;
        [SerializeField] private SpraypaintRewardView _spraypaintRewardView;
        [SerializeField] private SpraypaintRewardView.Settings _spraypaintSettings;

        public override void InstallBindings()
        {
            Container.Bind<ContentLookup>().AsSingle();

            if (_creditsRewardView != null)
            {
                // Unbinding first makes this binding replace an earlier one for the same factory
                // type instead of adding a second, which would make resolving the factory
                // ambiguous.
                Container.Unbind<CreditsRewardView.EventFactory>();
                Container.BindFactory<CreditsData, CreditsRewardView, CreditsRewardView.EventFactory>().FromPrefab(_creditsRewardView);
            }

            if (_swordRewardView != null)
            {
                Container.Unbind<SwordRewardView.EventFactory>();
                Container.BindFactory<SwordUnlockData, SwordRewardView, SwordRewardView.EventFactory>().FromPrefab(_swordRewardView);
            }

            if (_contentItemRewardView != null)
            {
                Container.Unbind<ContentItemRewardView.EventFactory>();
                Container.BindFactory<ContentItemUnlockData, ContentItemRewardView, ContentItemRewardView.EventFactory>().FromPrefab(_contentItemRewardView);
            }

            if (_chestRewardView != null)
            {
                Container.Unbind<ChestRewardView.EventFactory>();
                Container.BindFactory<RewardCollectionData, ChestRewardView, ChestRewardView.EventFactory>().FromPrefab(_chestRewardView);
            }

            if (_spraypaintRewardView != null)
            {
                Container.Unbind<SpraypaintRewardView.EventFactory>();
                Container.BindFactory<RewardCollectionUpgradeData, SpraypaintRewardView, SpraypaintRewardView.EventFactory>().FromPrefab(_spraypaintRewardView);
                // Settings are replaced only when a spraypaint prefab is set, even though they
                // live in a separate field.
                Container.Unbind<SpraypaintRewardView.Settings>();
                Container.Bind<SpraypaintRewardView.Settings>().FromInstance(_spraypaintSettings);
            }
        }
    }
}
