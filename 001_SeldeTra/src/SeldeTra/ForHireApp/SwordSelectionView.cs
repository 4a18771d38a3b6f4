/*
 * Lets the player pick up to two swords for an adventure job and returns the choice through a
 * promise. SelectSwords resets the state, fills the grid with the swords SwordAppController gives
 * for the job, and returns a new promise. ConfirmSelection resolves it with the chosen swords and
 * CancelSelection with an empty array. Each toggle through SelectSword updates which items stay
 * active, enables Start only at exactly two picks, and shows the job duration shortened by the
 * level of each chosen sword.
 */
using System.Collections.Generic;
using System.Linq;
using Common.Content;
using Common.User;
using SeldeTra.ShopApp;
using CalvaVan.SeldeTra.SwordCollectionApp;
using RSG;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace SeldeTra.ForHireApp
{
    public class SwordSelectionView : MonoBehaviour
    {
        [SerializeField]
        private RectTransform _swordGrid;
        [SerializeField]
        private Button _startButton;
        [SerializeField]
        private Common.TimerView _timer;

        /// <summary>
        /// Fraction of job duration removed per sword level; a level 3 sword trims 15%.
        /// </summary>
        private readonly float percentageMultiplier = 0.05f;
        private float _timeSpan;

        private SwordSelectionItem.Factory _swordSelectFactory;
        private List<SwordSelectionItem> _swordItems;
        private List<SwordSelectionItem> _selectedSwordsList;
        private SwordAppController _swordAppController;
        private ForHireMainView _mainView;
        private AdventureJob _job;
        /// <summary>
        /// Created anew by each SelectSwords call and resolved by ConfirmSelection or
        /// CancelSelection.
        /// </summary>
        private Promise<Sword[]> _swordPromise;

        private PlayerController _playerController;
        private AdventureJobsSwordSelectPageViewedSignal.Trigger _adventureJobsSwordSelectPageViewedTrigger;

        [Inject]
        private void Construct(SwordSelectionItem.Factory swordSelectFactory,
                               ForHireMainView mainView,
                               SwordAppController swordAppController,
                               PlayerController playerController,
                               AdventureJobsSwordSelectPageViewedSignal.Trigger adventureJobsSwordSelectPageViewedTrigger)
        {
            _mainView = mainView;
            _swordSelectFactory = swordSelectFactory;
            _swordAppController = swordAppController;
            _playerController = playerController;
            _adventureJobsSwordSelectPageViewedTrigger = adventureJobsSwordSelectPageViewedTrigger;
        }

        public IPromise<Sword[]> SelectSwords(AdventureJob job)
        {
            _swordPromise = new Promise<Sword[]>();

            _selectedSwordsList = new List<SwordSelectionItem>();
            _job = job;

            InstantiateSwords();
            SetElementsActive();
            CalculateTimeReduction();

            _adventureJobsSwordSelectPageViewedTrigger.Fire();

            return _swordPromise;
        }

        public bool SelectSword(SwordSelectionItem swordItem)
        {
            // Adds the item only if it is not chosen yet and fewer than two are chosen. Otherwise
            // it is removed: clicking a chosen item deselects it, and clicking a third item
            // removes nothing and returns false.
            var isSelected = !_selectedSwordsList.Contains(swordItem) && _selectedSwordsList.Count < 2;

            if (isSelected)
                _selectedSwordsList.Add(swordItem);
            else
                _selectedSwordsList.Remove(swordItem);

            SetElementsActive();
            CalculateTimeReduction();

            return isSelected;
        }

        public void ConfirmSelection()
        {
            var swords = _selectedSwordsList.Select(s => s.Sword).ToArray();
            // Swords come back in the order they were selected.
            _swordPromise.Resolve(swords);
            _mainView.HideOverlays();
        }

        public void CancelSelection()
        {
            _swordPromise.Resolve(new Sword[0]);
            _mainView.HideOverlays();
        }

        private void InstantiateSwords()
        {
            _swordGrid.DestroyAllChildren();
            // Sponsored swords first, then higher player level within each group.
            var bestSwords = _swordAppController
                            .GetAdventureJobSwords(_job.Id, 6)
                            .OrderByDescending(s => s.IsSponsorShipActive)
                            .ThenByDescending(s => _playerController.GetLevelOfSword(s.Id));

            _swordItems = new List<SwordSelectionItem>();
            foreach (var sword in bestSwords)
            {
                var item = _swordSelectFactory.Create(sword);
                // worldPositionStays is false, so the item follows the grid's layout instead of
                // keeping its world position.
                item.transform.SetParent(_swordGrid, false);
                _swordItems.Add(item);
            }
        }

        private void CalculateTimeReduction()
        {
            // Starts at the full duration. For example, levels 2 and 4 give 1 - 0.1 - 0.2 = 0.7,
            // so a job of 100 shows 70.
            _timeSpan = 1;
            foreach (var item in _selectedSwordsList)
            {
                _timeSpan -= item.Level * percentageMultiplier;
            }
            _timer.SetTimeState(_job.Duration * _timeSpan, false);
        }

        private void SetElementsActive()
        {
            var twoSelected = _selectedSwordsList.Count == 2;
            _startButton.interactable = twoSelected;
            foreach (var item in _swordItems)
            {
                // Once two are chosen only those two stay active; with fewer chosen, every item is
                // active.
                item.SetActive(!twoSelected || _selectedSwordsList.Contains(item));
            }
        }
    }
}
