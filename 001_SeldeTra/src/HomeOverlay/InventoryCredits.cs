/*
 * Shows the player's credit count as text. It sets the text when injected and again in Start, and
 * refreshes it on each PlayerUpdatedSignal until the object is destroyed.
 */
using Common.User;
using TMPro;
using UnityEngine;

namespace HomeOverlay {
    public class InventoryCredits : MonoBehaviour {
        [SerializeField]
        private TextMeshProUGUI _text;

        private PlayerController _playerController;

        private PlayerUpdatedSignal _playerUpdatedSignal;

        /// <summary>
        /// Runs UpdateState during injection, so the text is right even before Start subscribes.
        /// </summary>
        [Zenject.Inject]
        private void Construct(PlayerController player, PlayerUpdatedSignal playerUpdatedSignal) {
            _playerUpdatedSignal = playerUpdatedSignal;
            _playerController = player;
            UpdateState();
        }

        private void Start() {
            _playerUpdatedSignal.Event += UpdateState;
            // The player may have changed since Construct ran.
            UpdateState();
        }

        /// <summary>
        /// The subscription lives from Start to OnDestroy, so the text also updates while the
        /// object is disabled.
        /// </summary>
        private void OnDestroy() {
            _playerUpdatedSignal.Event -= UpdateState;
        }

        private void UpdateState() {
            _text.text = _playerController.GetCredits().ToString();
        }
    }
}
