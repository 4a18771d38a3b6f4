/*
 * Inventory panel showing the player's rank name, level number and progress toward the next rank.
 * The player controller fills these at injection, again in Start, and on each player-updated
 * signal until the object is destroyed.
 */
using CalvaVan.Common.Signals;
using CalvaVan.Common.User;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace CalvaVan.HomeOverlay {
    public class InventoryRank : Inventory {
        [SerializeField, Header("Rank info")]
        private TextMeshProUGUI _text;
        [SerializeField]
        private TMP_Text _levelText;
        [SerializeField]
        private Image _progressImage;
        private PlayerController _playerController;
        private PlayerUpdatedSignal _playerUpdatedSignal;

        [Inject]
        private void Construct(PlayerController player, PlayerUpdatedSignal playerUpdatedSignal) {
            _playerUpdatedSignal = playerUpdatedSignal;
            _playerController = player;
            UpdateState();
        }

        private void Start() {
            _playerUpdatedSignal.Event += UpdateState;
            // Runs again in Start to pick up changes made between injection and the first frame.
            UpdateState();
        }

        private void OnDestroy() {
            _playerUpdatedSignal.Event -= UpdateState;
        }

        private void UpdateState() {
            var rankInfo = _playerController.GetRankInfo();
            _text.text = rankInfo.RankName;
            // fillAmount expects a 0 to 1 fraction, e.g. 0.25 fills a quarter of the image.
            _progressImage.fillAmount = rankInfo.Progress;
            _levelText.text = _playerController.GetLevel().ToString();
        }
    }
}
