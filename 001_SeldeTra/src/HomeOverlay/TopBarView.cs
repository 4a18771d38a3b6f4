/*
 * Runs the home overlay's top bar: level, credits and display name labels, a back button tied to
 * history, and a player button that opens an inventory drawer. Construct stores services, fills
 * the labels and subscribes to player and history updates. OnEnable and OnDisable rebalance those
 * subscriptions. ShowInventory slides the banner and resizes the name area. It then opens either
 * the name picker, when there is no display name yet, or the inventory panels chosen by job
 * status. SetVisible slides the whole bar and sets the flag that allows the drawer to open.
 */
using System;
using DG.Tweening;
using Common.User;
using EnhancedUI.EnhancedScroller;
using SeldeTra;
using SeldeTra.ForHireApp;
using SeldeTra.History;
using Zenject;
using FenveVia.Temple.UI;
using CalvaVan.UI;
using CalvaVan;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityRandom = UnityEngine.Random;

namespace HomeOverlay
{
    public class TopBarView : MonoBehaviour, IHomeOverlayElement
    {
        [SerializeField, Header("Top Bar")]
        private Button _backButton;

        [SerializeField] private LayoutElement _backButtonLayout;

        [SerializeField]
        private TopBarInvertoryView _topBarInvertory;

        [SerializeField]
        private SpriteSwapToggle _playerButton;

        [SerializeField]
        private ModalBlocker _modalBlocker;

        [SerializeField, Header("Text")]
        private TMP_Text _levelText;

        [SerializeField]
        private TMP_Text _creditsText;

        [SerializeField, Header("Graphics")]
        private RectTransform _playerBanner;

        [SerializeField]
        private RectTransform _screenNameRect;

        [SerializeField]
        private RectTransform _creditsRect;

        [SerializeField]
        private UIFlipEffect _arrowFlipEffect;

        [SerializeField, Header("Screen Name")]
        private TMP_Text _screenNameText;

        [SerializeField]
        private PageGroup _screenNamePageGroup;

        [SerializeField]
        private Page _screenNamePage;

        private PlayerController _playerController;
        private PlayerUpdatedSignal _playerUpdatedSignal;
        /// <summary>
        /// Captured in Construct; closing the drawer slides the banner back to this y.
        /// </summary>
        private Vector3 _bannerStartPos;

        private HistoryUpdatedSignal _historyUpdatedSignal;
        private HistoryController _historyController;
        private PlayerJobController _playerJobController;

        private InventoryViewedSignal.Trigger _inventoryViewedTrigger;
        private SetDisplayNameViewedSignal.Trigger _setDisplayNameViewedTrigger;

        [Inject]
        private Localization.Localizer _localizer;
        
        private HomeOverlayController _homeOverlayController;
        /// <summary>
        /// Set by ShowBars and HideBars; while false, ShowInventory(true) falls through to the
        /// closing branch.
        /// </summary>
        private bool _barsVisible;
        
        #region Build

        [Inject]
        private void Construct(
            Common.User.PlayerController playerController,
            HomeOverlayController homeOverlayController,
            HistoryController historyController,
            InventoryViewedSignal.Trigger inventoryViewedTrigger,
            SetDisplayNameViewedSignal.Trigger setDisplayNameViewedTrigger,
            PlayerUpdatedSignal playerUpdatedSignal,
            HistoryUpdatedSignal historyUpdatedSignal,
            PlayerJobController playerJobController)
        {
            _playerController = playerController;
            _historyController = historyController;
            _inventoryViewedTrigger = inventoryViewedTrigger;
            _setDisplayNameViewedTrigger = setDisplayNameViewedTrigger;
            _playerUpdatedSignal = playerUpdatedSignal;
            _historyUpdatedSignal = historyUpdatedSignal;
            _playerJobController = playerJobController;

            // Fills the labels at once, so they are correct before any update signal arrives.
            UpdateState();
            UpdateHistoryState();

            _playerUpdatedSignal.Event += UpdateState;
            _historyUpdatedSignal.Event += UpdateHistoryState;

            // Must be read before ShowInventory first moves the banner, since closing returns to
            // this y.
            _bannerStartPos = _playerBanner.anchoredPosition;

            // OnEnable removes and re-adds this same delegate, so it stays registered once.
            _backButton.onClick.AddListener(_historyController.GoBack);
            _homeOverlayController = homeOverlayController;
        }

        #endregion
        
        #region Behaviour

        private void Start()
        {
            // A player who already has a name never needs the picker, so its group is destroyed
            // and nulled; the closing path in ShowInventory checks for null.
            if (_playerController.HasDisplayName())
            {
                Destroy(_screenNamePageGroup.gameObject);
                _screenNamePageGroup = null;
            }
            
            // OnDestroy removes this element again.
            _homeOverlayController.AddOverlayElement(this);
        }

        private void OnEnable()
        {
            // Construct may not have run yet on the first enable; it subscribes itself then.
            if (_historyController == null) return;

            // Removing before adding keeps a single subscription even when Construct has already
            // subscribed.
            _historyUpdatedSignal.Event -= UpdateHistoryState;
            _playerUpdatedSignal.Event -= UpdateState;
            _backButton.onClick.RemoveListener(_historyController.GoBack);

            _playerUpdatedSignal.Event += UpdateState;
            _historyUpdatedSignal.Event += UpdateHistoryState;
            _backButton.onClick.AddListener(_historyController.GoBack);

            UpdateState();
            UpdateHistoryState();
        }

        private void OnDisable()
        {
            _historyUpdatedSignal.Event -= UpdateHistoryState;
            _playerUpdatedSignal.Event -= UpdateState;

            // Listeners are added in Construct and added back in OnEnable when the object is
            // enabled again.
            _backButton.onClick.RemoveListener(_historyController.GoBack);
        }

        private void OnDestroy()
        {
            if (_homeOverlayController != null)
            {
                _homeOverlayController.RemoveOverlayElement(this);
            }
        }

        public void ToggleInventory()
        {
            // Flips the toggle first, so ShowInventory receives the new state.
            _playerButton.IsToggledOn = !_playerButton.IsToggledOn;
            ShowInventory(_playerButton.IsToggledOn);
        }

        public void ShowInventory(bool show)
        {
            // Cancels a pending auto-close from ShowNotification, so it can't shut the drawer a
            // moment later.
            DOTween.Kill("notification");

            if (show && _barsVisible)
            {
                _playerButton.IsToggledOn = true;

                _modalBlocker.gameObject.SetActive(true);

                // animate
                DOTween.Kill(_playerBanner);
                // Slides the banner to y 150 over 0.3 s, easing back slightly before it moves.
                _playerBanner.DOAnchorPosY(150f, 0.3f).SetEase(Ease.InBack).SetId(_playerBanner).Play();

                // Open layout insets the name area by 24 on the left and 71 on the right; the
                // closed layout uses 95 and 0.
                _screenNameRect.offsetMin = new Vector2(24f, _screenNameRect.offsetMin.y);
                _screenNameRect.offsetMax = new Vector2(-71f, _screenNameRect.offsetMax.y);
                
                _arrowFlipEffect.FlipVertical = true;

                // show nameselect?
                if (!_playerController.HasDisplayName())
                {
                    // With no display name the picker page opens instead of the panels, and its
                    // viewed trigger fires.
                    _screenNamePageGroup.SetCurrentPage(_screenNamePage);
                    _setDisplayNameViewedTrigger.Fire();
                }
                else
                {
                    // set notifications
                    if (_playerJobController.IsAnyJobActive())
                    {
                        // The flags combine, so an active job shows the rank, job info and job
                        // hint panels together.
                        _topBarInvertory.ChangeInventory(InventoryState.Rank | InventoryState.JobInfo | InventoryState.JobHint);
                    }
                    else
                    {
                        _topBarInvertory.ChangeInventory(InventoryState.Rank);
                    }

                    _inventoryViewedTrigger.Fire();
                }
            }
            else
            {
                // Closing path, also taken when a show request arrives while the bars are hidden.
                _playerButton.IsToggledOn = false;
                _modalBlocker.gameObject.SetActive(false);

                _topBarInvertory.ChangeInventory(InventoryState.None);

                // animate
                DOTween.Kill(_playerBanner);
                _playerBanner.DOAnchorPosY(_bannerStartPos.y, 0.1f).SetEase(Ease.OutQuad).SetId(_playerBanner).Play();

                _screenNameRect.offsetMin = new Vector2(95f, _screenNameRect.offsetMin.y);
                _screenNameRect.offsetMax = new Vector2(0f, _screenNameRect.offsetMax.y);

                _arrowFlipEffect.FlipVertical = false;

                // showing name select?
                if ( _screenNamePageGroup != null && _screenNamePageGroup.CurrentPage == _screenNamePage )
                {
                    // Closing the picker refreshes the labels, so a name just confirmed replaces
                    // the choose-name prompt.
                    _screenNamePageGroup.HideAll();
                    UpdateState();   
                }
            }
        }

        public void HideScreenName()
        {
            ShowInventory(false);
        }

        public void SetVisible(bool visible)
        {
            if (visible)
            {
                ShowBars();
            }
            else
            {
                // Closes the drawer first, then slides the bar away.
                HideScreenName();
                HideBars();
            }
        }

        public void ShowNotification(InventoryState state)
        {
            _topBarInvertory.ChangeInventory(state);
            // Unlike ShowInventory, this ignores _barsVisible and leaves the banner where it is.
            _playerButton.IsToggledOn = true;

            _modalBlocker.gameObject.SetActive(true);

            // Closes after 6 seconds; true makes the delay ignore Unity's time scale. The
            // "notification" id lets ShowInventory cancel it.
            DOVirtual.DelayedCall(6f, () => ShowInventory(false), true).SetId("notification");
        }
        
        public void ShowBars()
        {
            _barsVisible = true;
            var rt = this.transform as RectTransform;
            // Slides the bar's own RectTransform to y 0 with a bounce; HideBars sends it to 150.
            rt.DOAnchorPosY(0f, 0.3f).SetEase(Ease.OutBounce);
        }

        public void HideBars()
        {
            _barsVisible = false;
            var rt = this.transform as RectTransform;
            rt.DOAnchorPosY(150f, 0.3f).SetEase(Ease.InBack);
        }

        private void UpdateState()
        {
            var screenName = _playerController.GetDisplayName();
            // Without a display name the label shows the localized choose-name prompt.
            _screenNameText.text = _playerController.HasDisplayName() ? screenName : _localizer[Localization.LanguageKeys.label_choose_name];

            _levelText.text = _playerController.GetLevel().ToString();
            _creditsText.text = _playerController.GetCredits().ToString();
        }

        private void UpdateHistoryState()
        {
            var hasHistory = _historyController.HasHistory();
            
            // Acts only when interactability changes, so repeated history updates don't restart
            // the width tween.
            if (_backButton.interactable == hasHistory) return;
            _backButton.interactable = hasHistory;
            // Tweens the button's flexible width to 0.2 when there is history and to 0 when there
            // is none.
            _backButtonLayout.DOFlexibleSize(hasHistory ? new Vector2(0.2f, 1f) : new Vector2(0f, 1f), 0.1f);
        }
        #endregion
    }
}
