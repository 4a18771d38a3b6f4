/*
 * Binds the overlay's scene components into the container as instances, so other objects in this
 * context can receive them by injection.
 */
using Common.RewardOverlay;
using SeldeTra.RewardsApp.RewardViews;
using UnityEngine;
using UnityEngine.Assertions;
using Zenject;

namespace SeldeTra.RewardsApp
{
    public class RewardOverlayInstaller : MonoInstaller
    {
        [SerializeField] private RewardMainView _mainView;
        [SerializeField] private SwordAnimationsMainView _swordAnimationsMainView;
        [SerializeField] private SwordAnimationsController _swordAnimationsMainController;

        public override void InstallBindings()
        {
            Container.BindInstance(_mainView);
            Container.BindInstance(_swordAnimationsMainView);
            Container.BindInstance(_swordAnimationsMainController);
        }
    }
}
