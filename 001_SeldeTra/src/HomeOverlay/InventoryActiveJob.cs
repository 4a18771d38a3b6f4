/*
 * Inventory panel showing the player's first active job. While enabled it refreshes on each
 * ContentUpdatedSignal and once at enable. If there is no active job, it hides the instruction
 * panel and leaves the progress panel as it was. A click on the panel tells the top bar view to
 * close the inventory.
 */
using System.Linq;
using Common.Repositories;
using Common.User;
using DG.Tweening;
using static GalnoRex.MeResponseVO.State.Jobs;
using SeldeTra.ForHireApp;
using UnityEngine;
using UnityEngine.EventSystems;
using Zenject;

namespace HomeOverlay {
    public class InventoryActiveJob : Inventory, IPointerClickHandler {
        [SerializeField]
        [Header("Job Info")]
        private TopBarView _topBarView;

        [SerializeField]
        private PlayerJobProgressPanel _progressPanel;

        [SerializeField]
        private GameObject _instructionPanel;

        private PlayerController _playerController;

        private PlayerJobRepository _playerJobRepository;

        private ContentUpdatedSignal _contentUpdatedSignal;

        [Inject]
        private void Construct(PlayerController playerController, PlayerJobRepository playerJobRepository,
            ContentUpdatedSignal contentUpdatedSignal) {
            _playerController = playerController;
            _playerJobRepository = playerJobRepository;
            _contentUpdatedSignal = contentUpdatedSignal;
        }

        private void OnEnable() {
            _contentUpdatedSignal.Event += UpdateContent;
            // Refreshes at once so the panel is current on show; the id argument is not read, so 0
            // does the job.
            UpdateContent(0);
        }

        private void OnDisable() {
            _contentUpdatedSignal.Event -= UpdateContent;
        }

        private void UpdateContent(uint id) {
            // Only the first active job is shown; with no active jobs, FirstOrDefault returns
            // null.
            ActiveJob activeJob = _playerController.GetActiveJobs().FirstOrDefault();
            _instructionPanel.SetActive(activeJob != null);
            if (activeJob == null) {
                return;
            }

            _progressPanel.SetProgress(_playerJobRepository.GetPlayerJobById(activeJob.id), activeJob.nr);
            // Tweens are keyed by this component, so Kill cancels the delay left by the last
            // update before a new one starts.
            DOTween.Kill(this);
            DOVirtual.DelayedCall(.6f, () => { }).SetId(this);
        }

        public void OnPointerClick(PointerEventData eventData) {
            _topBarView.ShowInventory(false);
        }
    }
}
