/*
 * Screen view for the for-hire app that switches between the player and adventure job list pages
 * and shows one overlay page at a time. Stop and shorten overlays store a confirm action:
 * HideJobOverlay runs it and then hides, while HideOverlays drops it without running it. Switching
 * to either list page fires that page's viewed trigger. The adventure tab stays locked while the
 * player owns fewer than six swords. This is checked at Start and on every player updated signal.
 */
using System.Linq;
using CalvaVan.Common.Signals;
using CalvaVan.SeldeTra.SwordCollectionApp;
using CalvaVan.UI;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace CalvaVan.SeldeTra.ForHireApp
{
    public class ForHireMainView : MonoBehaviour
    {
        [SerializeField]
        private CollapsingHeader _header;
        [SerializeField]
        private PageGroup _pageGroup;
        [SerializeField]
        private PageGroup _overlayPageGroup;

        [Header("Main Pages")]
        [SerializeField]
        private Page _playerJobListPage;
        [SerializeField]
        private Page _adventureJobListPage;
        [SerializeField]
        private TabButton _adventureJobButton;

        [Header("Overlays Pages")]
        [SerializeField]
        private Page _swordSelectionPage;
        [SerializeField]
        private Page _stopJobOverlayPage;
        [SerializeField]
        private Page _shortenJobOverlayPage;
        
        [Space(20)]
        [SerializeField]
        private SwordSelectionView _swordSelectionView;
        
        [SerializeField]
        private TMP_Text _shortenJobOverlayText;
        [SerializeField]
        private TMP_Text _shortenJobOverlayInText;
        [SerializeField]
        private TMP_Text _stopJobOverlayText;

        /// <summary>
        /// Only one pending action is held; opening a later overlay replaces the earlier one.
        /// </summary>
        private System.Action _overlayClosedAction;

        private PlayerUpdatedSignal _playerUpdatedSignal;

        public PlayerJobItemView ActivePlayerJob { get; set; }

        private SwordAppController _swordAppController;

        private PlayerJobsPageViewedSignal.Trigger _playerJobsPageViewedTrigger;
        private AdventureJobsPageViewedSignal.Trigger _adventureJobsPageViewedTrigger;

        [Inject]
        private void Construct(
            PlayerJobsPageViewedSignal.Trigger playerJobsPageViewedTrigger,
            AdventureJobsPageViewedSignal.Trigger adventureJobsPageViewedTrigger,
            SwordAppController swordAppController,
            PlayerUpdatedSignal playerUpdatedSignal)
        {
            _playerJobsPageViewedTrigger = playerJobsPageViewedTrigger;
            _adventureJobsPageViewedTrigger = adventureJobsPageViewedTrigger;
            _swordAppController = swordAppController;
            _playerUpdatedSignal = playerUpdatedSignal;
        }

        private void Start()
        {
            UpdateState();
            // The first check runs directly; after that, player updates re-check. The handler is
            // removed in OnDestroy.
            _playerUpdatedSignal.Event += UpdateState;
        }

        private void OnDestroy()
        {
            _playerUpdatedSignal.Event -= UpdateState;
        }

        public void ShowHeader()
        {
            _header.ShowHeader();
        }

        public void ShowPlayerJobList()
        {
            _pageGroup.SetCurrentPage(_playerJobListPage);
            // The viewed trigger fires after the page switch.
            _playerJobsPageViewedTrigger.Fire();
        }

        public void ShowAdventureJobList()
        {
            _pageGroup.SetCurrentPage(_adventureJobListPage);
            _adventureJobsPageViewedTrigger.Fire();
        }        

        public void ShowSwordOverlay()
        {
            _overlayPageGroup.SetCurrentPage(_swordSelectionPage);
        }

        public void ShowStopJobOverlay(string jobTitle, System.Action closeOverlayAction)
        {
            _stopJobOverlayText.text = $"Are you sure you want to stop \"{jobTitle}\"?";
            _overlayPageGroup.SetCurrentPage(_stopJobOverlayPage);
            // The stored action is what HideJobOverlay will later run.
            _overlayClosedAction = closeOverlayAction;
        }

        public void ShowShortenJobOverlay(float price, System.Action closeOverlayAction)
        {
            _shortenJobOverlayText.text = $"{price} to shorten";
            // The bare price is also shown on its own, for example 400.
            _shortenJobOverlayInText.text = price.ToString();
            _overlayPageGroup.SetCurrentPage(_shortenJobOverlayPage);
            _overlayClosedAction = closeOverlayAction;            
        }

        public void HideJobOverlay()
        {
            // The action is null when no overlay set one, or after HideOverlays cleared it.
            if (_overlayClosedAction != null)
            {
                // For the stop overlay opened by SelectJob, this runs stop-all and then starts the
                // new job.
                _overlayClosedAction();
            }

            HideOverlays();
        }

        public void HideOverlays()
        {
            // Clearing the action first keeps a later HideJobOverlay from running a stale action.
            _overlayClosedAction = null;
            _overlayPageGroup.HideAll();
        }

        private void UpdateState()
        {
            // Five owned swords keep the tab locked; six or more unlock it.
            _adventureJobButton.IsLocked = _swordAppController.GetOwnedSwords().Count() < 6;
        }
    }
}
