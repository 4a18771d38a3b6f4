/*
 * Lets the player pick exactly two swords for an adventure job and hands them back through a
 * promise. SelectSwords resets the selection, fills the grid with the job's swords and returns the
 * promise. Each tap goes through SelectSword, which updates item visibility and the start button
 * and recomputes the shortened duration shown on the timer. ConfirmSelection resolves the promise
 * with the chosen swords, and CancelSelection resolves it with an empty array. Both also close the
 * overlays.
 */
using System.Collections.Generic;
using System.Linq;
using CalvaVan.Common;
using CalvaVan.Common.Signals;
using CalvaVan.Common.User;
using CalvaVan.SeldeTra.SwordCollectionApp;
using RSG;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace CalvaVan.SeldeTra.ForHireApp
{
    public class SwordSelectionView : MonoBehaviour
    {
        [SerializeField]
        private RectTransform _swordGrid;

        [SerializeField]
        private Button _startButton;

        [SerializeField]
        private Timer _timer;

        /// <summary>
        /// Each level of a selected sword cuts this fraction, 5 percent, from the job duration.
        /// </summary>
        private readonly float percentageMultiplier = 0.05f; 

        /// <summary>
        /// Fraction of the job duration left after the selected swords' reductions; 1 means no
        /// reduction.
        /// </summary>
        private float _timeSpan;

        private SwordSelectionItem.Factory _swordSelectFactory;

        private List<SwordSelectionItem> _swordItems;
        private List<SwordSelectionItem> _selectedSwordsList;
        private SwordAppController _swordAppController;
        private ForHireMainView _mainView;

        private AdventureJob _job;
        /// <summary>
        /// Created anew on each SelectSwords call and resolved by ConfirmSelection or
        /// CancelSelection.
        /// </summary>
        private Promise<Sword[]> _swordPromise;
        private PlayerController _playerController;
        private AdventureJobsSwordSelectPageViewedSignal.Trigger _adventureJobsSwordSelectPageViewedTrigger;

        [Inject]
        private void Construct(SwordSelectionItem.Factory swordSelectFactory, ForHireMainView mainView, SwordAppController swordAppController,
            PlayerController playerController, AdventureJobsSwordSelectPageViewedSignal.Trigger adventureJobsSwordSelectPageViewedTrigger)
        {
            _mainView = mainView;
            _swordSelectFactory = swordSelectFactory;
            _swordAppController = swordAppController;
            _playerController = playerController;
            _adventureJobsSwordSelectPageViewedTrigger = adventureJobsSwordSelectPageViewedTrigger;
        }

        /// <summary>
        /// Must be called before SelectSword, ConfirmSelection or CancelSelection, since it creates
        /// the selection list and the promise they use.
        /// </summary>
        public IPromise<Sword[]> SelectSwords(AdventureJob job)
        {
            _swordPromise = new Promise<Sword[]>();
            _selectedSwordsList = new List<SwordSelectionItem>();
            _job = job;
            
            InstantiateSwords();
            SetElementsActive();
            CalculateTimeReduction();

            // Fired on each opening of the page, after the grid and timer are set up.
            _adventureJobsSwordSelectPageViewedTrigger.Fire();
            
            return _swordPromise;
        }

        /// <summary>
        /// Toggles an item. It adds the item only when it is not already chosen and fewer than two
        /// are chosen; otherwise it tries to remove it. The result is true only when the item was
        /// added, so tapping a third sword with two already chosen returns false and changes
        /// nothing.
        /// </summary>
        public bool SelectSword(SwordSelectionItem swordItem)
        {
            bool selected = !_selectedSwordsList.Contains(swordItem) && _selectedSwordsList.Count < 2;

            if (selected)
            {
                _selectedSwordsList.Add(swordItem);
            }
            else
            {
                _selectedSwordsList.Remove(swordItem);
            }

            SetElementsActive();
            CalculateTimeReduction();

            return selected;
        }

        public void ConfirmSelection()
        {
            var swords = _selectedSwordsList.Select(s => s.Sword).ToArray();
            _swordPromise.Resolve(swords);
            _mainView.HideOverlays();
        }

        public void CancelSelection()
        {
            // Cancelling still resolves rather than rejects, so callers tell cancel apart by the
            // empty array.
            _swordPromise.Resolve(new Sword[0]);
            _mainView.HideOverlays();
        }

        private void InstantiateSwords()
        {
            // Clears items from any earlier opening before building the new ones.
            _swordGrid.DestroyAllChildren();

            // Swords with an active sponsorship come first, then the player's highest-level
            // swords.
            IOrderedEnumerable<Sword> swords = _swordAppController.GetAdventureJobSwords(_job.Id)
                .OrderByDescending(s => s.IsSponsorShipActive) 
                .ThenByDescending(s => _playerController.GetLevelOfSword(s.Id));

            _swordItems = new List<SwordSelectionItem>();
            foreach (Sword sword in swords)
            {
                SwordSelectionItem swordItem = _swordSelectFactory.Create(sword);
                swordItem.transform.SetParent(_swordGrid, false);
                _swordItems.Add(swordItem);
            }
        }

        /// <summary>
        /// Two selected swords of levels 3 and 4 give 1 − 0.15 − 0.20 = 0.65, so a job lasting 100
        /// shows 65 on the timer.
        /// </summary>
        private void CalculateTimeReduction()
        {
            _timeSpan = 1;

            foreach (SwordSelectionItem swordSelection in _selectedSwordsList)
            {
                _timeSpan -= (swordSelection.Level * percentageMultiplier);
            }
            
            _timer.SetTimeState(_job.Duration * _timeSpan);
        }

        private void SetElementsActive()
        {
            // With two swords chosen, the start button enables and every unchosen item is
            // deactivated. With fewer chosen, all items stay active.
            bool activateElements = _selectedSwordsList.Count == 2;
            _startButton.interactable = activateElements;

            foreach (SwordSelectionItem swordItem in _swordItems)
            {
                swordItem.SetActive(!activateElements || _selectedSwordsList.Contains(swordItem));
            }
        }
    }
}
