/*
 * Builds a screen name from two scroll wheels, first names on the left and middle names on the
 * right, plus a random four-digit number. Construct sets the locale on the daltonService, then
 * fetches the name lists, which may arrive before or after Start. Start makes this component the
 * data source for both scrollers and subscribes to their snap events. Each snap or random jump
 * rewrites the chosen part and the shown name. ConfirmScreenName sends the three parts to the
 * player controller.
 */
using System.Collections.Generic;
using EnhancedUI.EnhancedScroller;
using Zenject;
using Common.User;
using FenveVia.Temple.UI;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityRandom = UnityEngine.Random;

namespace HomeOverlay
{
    public class ScreenNameWheel : MonoBehaviour, IEnhancedScrollerDelegate
    {
        #region Serialized Fields

        [SerializeField] private TopBarView _topBarView;
        [SerializeField] private TMP_Text _screenName;
        [SerializeField] private TMP_Text _previewNameText;

        [SerializeField] private EnhancedScroller _leftEnhancedScroller;
        [SerializeField] private EnhancedScroller _rightEnhancedScroller;

        [SerializeField] private ScreenNameWheelLetter _leftLetterPrefab;
        [SerializeField] private ScreenNameWheelLetter _rightLetterPrefab;

        #endregion

        #region Properties

        private PlayerController _playerController;
        private string _leftPart;
        private string _rightPart;
        private int _randomNumber;
        private List<string> _rightNames;
        private List<string> _leftNames;
        /// <summary>
        /// Returned by GetNames while a list is still null, so the scroller callbacks count zero
        /// cells.
        /// </summary>
        private readonly List<string> _empty = new List<string>(0);
        /// <summary>
        /// Set at the end of Start; tells UpdateNames whether the scrollers are already wired and
        /// need a reload.
        /// </summary>
        private bool _hasStarted;

        #endregion

        [Inject]
        private void Construct(PlayerController playerController, Dalton.DaltonService daltonService, Localization.ILanguagePreference language)
        {
            _playerController = playerController;

            // Then chains the calls, so names are requested only after the locale call resolves;
            // UpdateNames gets the result.
            daltonService.SetLocale(language.CurrentLanguageCode)
                .Then(locale => daltonService.GetAllDisplayNames())
                .Done(UpdateNames);
        }

        private void UpdateNames(GalnoRex.Content.NamesVO names)
        {
            _leftNames = names.firstNames;
            _rightNames = names.middleNames;
            // Names that arrive before Start are picked up by Start's own reload and jump; later
            // arrivals need them here.
            if (_hasStarted)
            {
                _leftEnhancedScroller.ReloadData();
                _rightEnhancedScroller.ReloadData();
                JumpToRandom();
            }
        }

        private void Start()
        {
            _leftEnhancedScroller.Delegate = this;
            _rightEnhancedScroller.Delegate = this;

            _leftEnhancedScroller.ReloadData();
            _rightEnhancedScroller.ReloadData();

            _leftEnhancedScroller.scrollerSnapped += SetName;
            _rightEnhancedScroller.scrollerSnapped += SetName;

            JumpToRandom();

            _hasStarted = true;
        }

        public void JumpToRandom()
        {
            // Returns while either list is empty or not loaded, because there would be no index to
            // pick or look up.
            if (GetNumberOfCells(_leftEnhancedScroller) <= 0 || GetNumberOfCells(_rightEnhancedScroller) <= 0) return;

            var leftIndex = UnityRandom.Range(0, GetNumberOfCells(_leftEnhancedScroller));
            var rightIndex = UnityRandom.Range(0, GetNumberOfCells(_rightEnhancedScroller));

            _leftPart = _leftNames[leftIndex];
            _rightPart = _rightNames[rightIndex];
            // Range with ints excludes the maximum, so this yields 1 to 9999; formatted with
            // "0000", 42 shows as "0042".
            _randomNumber = UnityRandom.Range(1, 10000);

            // The 0.5 offsets line up the middle of the chosen cell with the middle of the
            // scroller.
            _leftEnhancedScroller.JumpToDataIndex(leftIndex, 0.5f, 0.5f);
            _rightEnhancedScroller.JumpToDataIndex(rightIndex, 0.5f, 0.5f);

            // hacky ass force update of text every time
            SetName(_leftEnhancedScroller, 0, leftIndex);
            SetName(_rightEnhancedScroller, 0, rightIndex);
        }

        // EnhancedScroller API required methods are below:

        public int GetNumberOfCells(EnhancedScroller scroller)
        {
            // Goes through GetNames, which replaces a null list with the empty one, so a side with
            // no names yet reports 0.
            if (GetNames(scroller) == null) return 0;
            return GetNames(scroller).Count;
        }

        public float GetCellViewSize(EnhancedScroller scroller, int dataIndex)
        {
            return 80f;
        }

        public EnhancedScrollerCellView GetCellView(EnhancedScroller scroller, int dataIndex, int cellIndex)
        {
            var letterPrefab = (scroller == _leftEnhancedScroller) ? _leftLetterPrefab : _rightLetterPrefab;
            // Instantiates a new cell on every call and writes the name at dataIndex into its
            // text.
            var letter = Instantiate(letterPrefab);

            letter.Text.text = GetNames(scroller)[dataIndex];

            return letter;
        }

        public void ConfirmScreenName()
        {
            // A random number of 0 is treated as not chosen.
            if (string.IsNullOrEmpty(_leftPart) || string.IsNullOrEmpty(_rightPart) || _randomNumber == 0) return;

            // The number is padded to four digits, so 7 is sent as "0007"; once the call resolves,
            // the top bar closes its drawer, and the name page with it.
            _playerController.SetDisplayName(new List<string>() { _leftPart, _rightPart, _randomNumber.ToString("0000")})
                .Done(r => _topBarView.HideScreenName());
        }

        /// <summary>
        /// Runs on either scroller's snap and from JumpToRandom; the data index picks the name that
        /// replaces that side's part.
        /// </summary>
        private void SetName(EnhancedScroller scroller, int snapCellViewIndex, int snapDataIndex)
        {
            var name = GetNames(scroller)[snapDataIndex];

            if (scroller == _leftEnhancedScroller)
            {
                _leftPart = name;
            }
            else
            {
                _rightPart = name;
            }

            // Parts "Swift" and "Fox" with number 42 give "Swift Fox 0042", which the preview
            // label copies.
            _screenName.text = string.Format("{0} {1} {2:0000}", _leftPart, _rightPart, _randomNumber);
            _previewNameText.text = _screenName.text;
        }

        private List<string> GetNames(EnhancedScroller scroller)
        {
            if (scroller == _leftEnhancedScroller)
                return _leftNames ?? _empty;
            else
                return _rightNames ?? _empty;
        }
    }
}
