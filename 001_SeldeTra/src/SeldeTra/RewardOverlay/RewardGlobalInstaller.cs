/*
 * Binds Zenject factories that build each reward view from its prefab, one factory per reward data
 * type. For every prefab set on the asset, any earlier binding of that factory is removed first,
 * so this installer's binding replaces it. A prefab left empty leaves earlier bindings as they
 * are.
 */
using GalnoRex.EventsResponseVO.Event;
using CalvaVan.Utils;
using UnityEngine;
using Zenject;

namespace SeldeTra.RewardOverlay {
	/// <summary>
	/// These can be reused in other scenes without creating multiple instances of the EventFactories
	/// </summary>
	[CreateAssetMenu(fileName = "RewardGlobalInstaller", menuName = "Installers/RewardspGlobalInstaller")]
	public class RewardGlobalInstaller : ScriptableObjectInstaller {
		[SerializeField] private CreditsRewardView _creditsRewardView;
		[SerializeField] private SwordRewardView _swordRewardView;
		[SerializeField] private ContentItemRewardView _contentItemRewardView;
		[SerializeField] private ChestRewardView _chestRewardView;

		[SerializeField] private SpraypaintRewardView _spraypaintRewardView;
		[SerializeField] private SpraypaintRewardView.Settings _spraypaintSettings;

		public override void InstallBindings() {
			if (_creditsRewardView != null) {
				// Unbinding first keeps the container from holding two bindings for the same
				// factory when another installer has already bound it.
				Container.Unbind<CreditsRewardView.EventFactory>();
				Container.BindFactory<CreditsData, CreditsRewardView, CreditsRewardView.EventFactory>()
					.FromPrefab(_creditsRewardView);
			}

			if (_swordRewardView != null) {
				Container.Unbind<SwordRewardView.EventFactory>();
				Container.BindFactory<SwordUnlockData, SwordRewardView, SwordRewardView.EventFactory>()
					.FromPrefab(_swordRewardView);
			}

			if (_contentItemRewardView != null) {
				Container.Unbind<ContentItemRewardView.EventFactory>();
				Container.BindFactory<ContentItemUnlockData, ContentItemRewardView, ContentItemRewardView.EventFactory>()
					.FromPrefab(_contentItemRewardView);
			}

			if (_chestRewardView != null) {
				Container.Unbind<ChestRewardView.EventFactory>();
				Container.BindFactory<RewardCollectionData, ChestRewardView, ChestRewardView.EventFactory>()
					.FromPrefab(_chestRewardView);
			}

			if (_spraypaintRewardView != null) {
				Container.Unbind<SpraypaintRewardView.EventFactory>();
				Container
					.BindFactory<RewardCollectionUpgradeData, SpraypaintRewardView, SpraypaintRewardView.EventFactory>()
					.FromPrefab(_spraypaintRewardView);

				// The spray paint settings are rebound only together with the spray paint prefab,
				// so the settings alone cannot be replaced here.
				Container.Unbind<SpraypaintRewardView.Settings>();
				Container.Bind<SpraypaintRewardView.Settings>().FromInstance(_spraypaintSettings);
			}
		}
	}
}
