/*
 * Component that stores the player controller it receives through Zenject injection and declares
 * no other behaviour.
 */
using GalnoRex.Signals;
using Common.User;
using UnityEngine;
using Zenject;

namespace CalvaVan.HomeOverlay {
    public class InventorySprayPaints : MonoBehaviour {
        private PlayerController _playerController;

        [Inject]
        private void Construct(PlayerController player,
            RewardCollectionUpgradeSignal collectionUpgradeSignal) {
            _playerController = player;
        }
    }
}
