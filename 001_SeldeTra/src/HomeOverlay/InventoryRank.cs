/*
 * Inventory panel with the player's rank name, rank progress bar and level number. It sets them
 * when injected and in Start, then refreshes on every PlayerUpdatedSignal until destroyed.
 */
using Common.User;
using Localization;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace HomeOverlay {
    public class InventoryRank : Inventory {
        [Header("Rank info")]
        [SerializeField]
        private TextMeshProUGUI _text;

        [SerializeField]
        private TMP_Text _levelText;

        [SerializeField]
        private Image _progressImage;

        private PlayerController _playerController;

        private PlayerUpdatedSignal _playerUpdatedSignal;

        /// <summary>
        /// Zenject fills injected fields before it calls inject methods, so the localizer is
        /// already set when Construct calls UpdateState.
        /// </summary>
        [Inject]
        private Localizer _localizer;

        [Inject]
        private void Construct(PlayerController player, PlayerUpdatedSignal playerUpdatedSignal) {
            _playerUpdatedSignal = playerUpdatedSignal;
            _playerController = player;
            UpdateState();
        }

        private void Start() {
            _playerUpdatedSignal.Event += UpdateState;
            UpdateState();
        }

        private void OnDestroy() {
            _playerUpdatedSignal.Event -= UpdateState;
        }

        private void UpdateState() {
            PlayerRank.Info rankInfo = _playerController.GetRankInfo();
            // Uses the rank's own localized name if its key exists; otherwise it uses the generic
            // "player_rank_unknown" text with the rank number filled in as "rank".
            string name = _localizer.HasKey(rankInfo.RankNameKey)
                ? _localizer[rankInfo.RankNameKey]
                : _localizer["player_rank_unknown"].WithParam("rank", rankInfo.Rank);
            _text.text = name;
            // Progress is used as the fill fraction; Image clamps fillAmount to 0..1, so 0.5 shows
            // a half-filled bar.
            _progressImage.fillAmount = rankInfo.Progress;
            _levelText.text = _playerController.GetLevel().ToString();
        }
    }
}
