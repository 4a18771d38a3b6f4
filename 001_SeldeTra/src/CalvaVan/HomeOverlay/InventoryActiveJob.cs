/*
 * Inventory panel showing progress of the player's first active job. It refreshes on every
 * content-updated signal while enabled, and clicking the panel asks the top bar to close the
 * inventory.
 */
using System.Linq;
using DG.Tweening;
using CalvaVan.Common;
using CalvaVan.Common.Signals;
using CalvaVan.Common.User;
using UnityEngine;
using UnityEngine.EventSystems;
using Zenject;

namespace CalvaVan.HomeOverlay {
    public class InventoryActiveJob : Inventory, IPointerClickHandler {
        [SerializeField, Header("Job Info")]
        private TopBarView _topBarView;
        [SerializeField]
        private PlayerJobProgressPanel _progressPanel;
        [SerializeField]
        private GameObject _instructionPanel;
        private PlayerController _playerController;
        private PlayerJobRepository _playerJobRepository;
        private ContentUpdatedSignal _contentUpdatedSignal;

        [Inject]
        private void Construct(PlayerController playerController, PlayerJobRepository playerJobRepository, ContentUpdatedSignal contentUpdatedSignal) {
            _playerController = playerController;
            _playerJobRepository = playerJobRepository;
            _contentUpdatedSignal = contentUpdatedSignal;
        }

        private void OnEnable() {
            _contentUpdatedSignal.Event += UpdateContent;
            // Refreshes once on enable, because signals fired while disabled were not received;
            // UpdateContent ignores the id argument.
            UpdateContent(0);
        }

        private void OnDisable() {
            _contentUpdatedSignal.Event -= UpdateContent;
        }

        private void UpdateContent(uint id) {
            var activeJob = _playerController.GetActiveJobs().FirstOrDefault();
            // The instruction panel shows only when a job exists, and with no job the progress
            // panel keeps its previous values.
            _instructionPanel.SetActive(activeJob != null);
            if (activeJob == null) return;
            _progressPanel.SetProgress(_playerJobRepository.GetPlayerJobById(activeJob.id), activeJob.nr);
            // Kills any earlier tween tagged with this panel before starting the next, so repeated
            // updates leave only the newest delayed call pending.
            DOTween.Kill(this);
            DOVirtual.DelayedCall(0.6f, () => { }).SetId(this);
        }

        public void OnPointerClick(PointerEventData eventData) {
            _topBarView.ShowInventory(false);
        }
    }
}
