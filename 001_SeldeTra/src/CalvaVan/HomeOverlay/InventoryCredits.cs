/*
 * Shows the player's credit count as text, set at injection and refreshed on each player-updated
 * signal.
 */
using CalvaVan.Common.Signals;
using CalvaVan.Common.User;
using TMPro;
using UnityEngine;
using Zenject;

namespace CalvaVan.HomeOverlay {
public class InventoryCredits : MonoBehaviour {
        [SerializeField] private TextMeshProUGUI _text;
        private PlayerController _playerController;
        private PlayerUpdatedSignal _playerUpdatedSignal;

        [Inject]
        private void Construct(PlayerController player, PlayerUpdatedSignal playerUpdatedSignal) {
            _playerUpdatedSignal = playerUpdatedSignal;
            _playerController = player;
            UpdateState();
        }

        private void Start() {
            // Subscribed in Start and removed only in OnDestroy, so the text keeps updating while
            // the object is disabled; Construct's call fills it before Start runs.
            _playerUpdatedSignal.Event += UpdateState;
        }

        private void OnDestroy() {
            _playerUpdatedSignal.Event -= UpdateState;
        }

        private void UpdateState() {
            _text.text = _playerController.GetCredits().ToString();
        }
    }
}
