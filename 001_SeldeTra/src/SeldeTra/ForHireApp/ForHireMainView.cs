/*
 * Runs the for-hire job screen. It switches the main pages between the player job list and the
 * adventure job list, firing a viewed signal each time, and opens overlays for sword selection,
 * stopping a job and shortening a job. The stop and shorten overlays keep a close callback that
 * HideJobOverlay runs once before hiding. The adventure tab is locked until the player owns six
 * swords. That lock is worked out on Start and again on every player-updated signal.
 */
using Common.User;
using SeldeTra.History;
using CalvaVan.UI;
using UnityEngine;
using Zenject;
using CalvaVan.SeldeTra.SwordCollectionApp;
using Localization;
using TMPro;
using System.Linq;

namespace SeldeTra.ForHireApp
{
	public class ForHireMainView : MonoBehaviour
	{
		[SerializeField] CollapsingHeader _header;
		[SerializeField] PageGroup _pageGroup;
		[SerializeField] PageGroup _overlayPageGroup;

		[Header("Main Pages")]
		[SerializeField] Page _playerJobListPage;
		[SerializeField] Page _adventureJobListPage;
		[SerializeField] TabButton _adventureJobButton;

		[Header("Overlays Pages")]
		[SerializeField] Page _swordSelectionPage;
		[SerializeField] Page _stopJobOverlayPage;
		[SerializeField] Page _shortenJobOverlayPage;

		[Space(20), SerializeField] SwordSelectionView _swordSelectionView;

		[SerializeField] TMP_Text _shortenJobOverlayText;
		[SerializeField] TMP_Text _shortenJobOverlayInText;

		[SerializeField] TMP_Text _stopJobOverlayText;

		/// <summary>
		/// Set only by the stop and shorten overlays. HideOverlays sets it back to null, so a
		/// stored callback runs at most once.
		/// </summary>
		System.Action _overlayClosedAction;

		[Inject] PlayerUpdatedSignal _playerUpdatedSignal;

		[Inject] SwordAppController _swordAppController;

		[Inject] PlayerJobsPageViewedSignal.Trigger _playerJobsPageViewedTrigger;
		[Inject] AdventureJobsPageViewedSignal.Trigger _adventureJobsPageViewedTrigger;
		[Inject] Localizer _localizer;

		public PlayerJobItemView ActivePlayerJob { get; set; }

		void Start()
		{
			// Runs once before subscribing, so the tab's lock state is right even if no player
			// update ever fires.
			UpdateState();
			_playerUpdatedSignal.Event += UpdateState;
		}

        void OnDestroy()
		{
			// Unsubscribing here keeps the signal from calling UpdateState on a destroyed view.
			_playerUpdatedSignal.Event -= UpdateState;
		}

		public void ShowHeader()
		{
			_header.ShowHeader();
		}

		public void ShowPlayerJobList()
		{
			_pageGroup.SetCurrentPage(_playerJobListPage);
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
			_stopJobOverlayText.text = _localizer["forhire_description_confirm_stop_job"].WithParam("jobName", jobTitle);
			_overlayPageGroup.SetCurrentPage(_stopJobOverlayPage);
			_overlayClosedAction = closeOverlayAction;
		}

		public void ShowShortenJobOverlay(float price, System.Action closeOverlayAction)
		{
			_shortenJobOverlayText.text = _localizer["forhire_button_job_shorten_with_credits"].WithParam("cost", price);
			_shortenJobOverlayInText.text = price.ToString();
			_overlayPageGroup.SetCurrentPage(_shortenJobOverlayPage);
			_overlayClosedAction = closeOverlayAction;
		}

		public void HideJobOverlay()
		{
			// The callback runs before the overlays are hidden. HideOverlays then drops it, so
			// closing again will not call it a second time.
			if (_overlayClosedAction != null)
			{
				_overlayClosedAction();
			}

			HideOverlays();
		}
		/// <summary>
		/// Clears the pending callback without calling it, unlike HideJobOverlay.
		/// </summary>
		public void HideOverlays()
		{
			_overlayClosedAction = null;
			_overlayPageGroup.HideAll();
		}

		void UpdateState()
		{
			// For example, 5 owned swords gives 5 < 6, so the tab is locked. 6 swords unlocks it.
			_adventureJobButton.IsLocked = _swordAppController.GetOwnedSwords().Count() < 6;
		}
	}
}
