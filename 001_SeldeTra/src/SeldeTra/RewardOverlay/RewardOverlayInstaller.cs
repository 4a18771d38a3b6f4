/*
 * Binds the overlay scene's main view and the sword animation view and controller from serialized
 * references, plus one shared DailyRewardRewardFactory.
 */
using CalvaVan.SeldeTra.DailyReward;
using CalvaVan.SeldeTra.SwordCollectionApp;
using UnityEngine;
using Zenject;

namespace SeldeTra.RewardOverlay {
	public class RewardOverlayInstaller : MonoInstaller {
		[SerializeField] private RewardMainView _mainView;
		[SerializeField] private SwordAnimationsMainView _swordAnimationsMainView;
		[SerializeField] private SwordAnimationsController _swordAnimationsMainController;

		public override void InstallBindings() {
			Container.BindInstance(_mainView);
			Container.BindInstance(_swordAnimationsMainView);
			Container.BindInstance(_swordAnimationsMainController);
			// AsSingle gives every injection in this container the same factory instance.
			Container.Bind<DailyRewardRewardFactory>().AsSingle();
		}
	}
}
