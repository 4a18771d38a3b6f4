/*
 * Drives the home overlay's top bar. It shows level, credits and screen name, opens an inventory
 * panel or screen-name page by animating a banner, slides the whole bar out of view, and enables
 * the back button only while history exists. Construct stores dependencies, fills the texts,
 * subscribes to overlay-visibility, player-update and history-update signals, and wires the back
 * button; OnEnable and OnDisable remove and restore those hooks. _hideStack counts nested hide
 * requests, so only the first HideBars and the matching last ShowBars animate. Once the player has
 * a display name, Start destroys the screen-name page group.
 */
using DG.Tweening;
using CalvaVan.Common.Signals;
using CalvaVan.Common.User;
using CalvaVan.SeldeTra.ForHireApp;
using CalvaVan.UI;
using SeldeTra.History;
using FenveVia.Temple.UI;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace CalvaVan.HomeOverlay
{
    public class TopBarView : MonoBehaviour
    {
        [Header("Top Bar")]
        [SerializeField] private Button              _backButton;
        [SerializeField] private LayoutElement       _backButtonLayout;
        [SerializeField] private TopBarInvertoryView _topBarInvertory;

        [SerializeField] private SpriteSwapToggle _playerButton;
        [SerializeField] private ModalBlocker     _modalBlocker;

        [Header("Text")]
        [SerializeField] private TMP_Text _levelText;
        [SerializeField] private TMP_Text _creditsText;

        [Header("Graphics")]
        [SerializeField] private RectTransform    _playerBanner;
        [SerializeField] private RectTransform    _screenNameRect;
        [SerializeField] private RectTransform    _creditsRect;
        [SerializeField] private UIFlipEffect     _arrowFlipEffect;

        [Header("Screen Name")]
        [SerializeField] private TMP_Text  _screenNameText;
        [SerializeField] private PageGroup _screenNamePageGroup;
        [SerializeField] private Page      _screenNamePage;

        private PlayerController               _playerController;

        private SetOverlayVisibleSignal        _setOverlayVisibleSignal;
        private PlayerUpdatedSignal            _playerUpdatedSignal;

        /// <summary>
        /// Captured in Construct before any tween runs; it is the target when the banner closes.
        /// </summary>
        private Vector3                        _bannerStartPos;
        /// <summary>
        /// Counts outstanding HideBars calls; ShowBars never lets it drop below zero.
        /// </summary>
        private int                            _hideStack;
        private HistoryUpdatedSignal           _historyUpdatedSignal;
        private HistoryController              _historyController;
        private PlayerJobController            _playerJobController;
        private InventoryViewedSignal.Trigger  _inventoryViewedTrigger;
        private SetDisplayNameViewedSignal.Trigger  _setDisplayNameViewedTrigger;

        [Inject]
        private void Construct(PlayerController playerController,
            HistoryController historyController,
            InventoryViewedSignal.Trigger inventoryViewedTrigger,
            SetDisplayNameViewedSignal.Trigger setDisplayNameViewedTrigger,
            SetOverlayVisibleSignal hideOverlaySignal,
            PlayerUpdatedSignal playerUpdatedSignal,
            HistoryUpdatedSignal historyUpdatedSignal,
            PlayerJobController playerJobController)
        {
            _playerController       = playerController;
            _historyController      = historyController;
            _inventoryViewedTrigger = inventoryViewedTrigger;
            _setDisplayNameViewedTrigger = setDisplayNameViewedTrigger;
            _setOverlayVisibleSignal= hideOverlaySignal;
            _playerUpdatedSignal    = playerUpdatedSignal;
            _historyUpdatedSignal   = historyUpdatedSignal;
            _playerJobController    = playerJobController;

            UpdateState();
            UpdateHistoryState();
            _setOverlayVisibleSignal.Event += SetVisible;
            _playerUpdatedSignal.Event     += UpdateState;
            _historyUpdatedSignal.Event += UpdateHistoryState;
            // Read here, after the first text refresh but before any banner animation.
            _bannerStartPos         = _playerBanner.anchoredPosition;

            _backButton.onClick.AddListener(_historyController.GoBack);
        }

        private void Start()
        {
            if(_playerController.HasDisplayName())
            {
                Destroy(_screenNamePageGroup.gameObject);
                _screenNamePageGroup = null;
            }
        }

        private void OnEnable()
        {
            // When OnEnable runs before injection there is nothing to rewire yet, and Construct
            // subscribes on its own.
            if (_historyController == null)
            {
                return;
            }
            // Removing before adding keeps handlers from being registered twice when Construct has
            // already subscribed. Removing a handler that is not registered does nothing.
            _historyUpdatedSignal.Event -= UpdateHistoryState;
            _playerUpdatedSignal.Event -= UpdateState;
            _setOverlayVisibleSignal.Event -= SetVisible;
            _backButton.onClick.RemoveListener(_historyController.GoBack);
            UpdateState();
            UpdateHistoryState();
            _historyUpdatedSignal.Event += UpdateHistoryState;
            _playerUpdatedSignal.Event += UpdateState;
            _setOverlayVisibleSignal.Event += SetVisible;
            _backButton.onClick.AddListener(_historyController.GoBack);
        }

        /// <summary>
        /// Unsubscribes in OnDisable; OnEnable subscribes again and refreshes the texts, so a view
        /// that is disabled and re-enabled stays in sync.
        /// </summary>
        private void OnDisable()
        {
            _historyUpdatedSignal.Event -= UpdateHistoryState;
            _playerUpdatedSignal.Event -= UpdateState;
            _setOverlayVisibleSignal.Event-=SetVisible;
            _backButton.onClick.RemoveListener(_historyController.GoBack);
        }

        /// <summary>
        /// If the bars are hidden, ShowInventory refuses to open and resets the toggle to off.
        /// </summary>
        public void ToggleInventory()
        {
            _playerButton.IsToggledOn = !_playerButton.IsToggledOn;
            ShowInventory(_playerButton.IsToggledOn);
        }

        public void ShowInventory(bool show)
        {

            // Cancels any pending auto-close from ShowNotification, so it cannot close a panel the
            // user opened or shut one afterward.
            DOTween.Kill("notification");
            // The panel opens only while no hide request is outstanding; every other case runs the
            // closing branch.
            if (show && _hideStack == 0)
            {
                _playerButton.IsToggledOn = true;
                _modalBlocker.gameObject.SetActive(true);

                DOTween.Kill(_playerBanner);
                // Killing by the banner id first stops an opening tween and a closing tween from
                // fighting; opening moves the banner to y 150 over 0.3 s.
                _playerBanner.DOAnchorPosY(150, 0.3f).SetEase(Ease.InBack).SetId(_playerBanner).Play();
                // While open, the name area is inset 24 on the left and 71 on the right; closing
                // restores 95 and 0.
                _screenNameRect.offsetMin = new Vector2(24, _screenNameRect.offsetMin.y);
                _screenNameRect.offsetMax = new Vector2(-71, _screenNameRect.offsetMax.y);

                _arrowFlipEffect.FlipVertical = true;

                // Without a display name, opening shows the screen-name page. Otherwise it shows
                // rank, adding job info and hint when any job is active, and fires the
                // inventory-viewed trigger.
                if(!_playerController.HasDisplayName())
                {
                    _screenNamePageGroup.SetCurrentPage(_screenNamePage);
                    _setDisplayNameViewedTrigger.Fire();
                }
                else
                {
                    if(_playerJobController.IsAnyJobActive())
                    {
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
                _playerButton.IsToggledOn = false;
                _modalBlocker.gameObject.SetActive(false);

                _topBarInvertory.ChangeInventory(InventoryState.None);

                DOTween.Kill(_playerBanner);
                _playerBanner.DOAnchorPosY(_bannerStartPos.y,0.1f).SetEase(Ease.OutQuad).SetId(_playerBanner).Play();
                _screenNameRect.offsetMin = new Vector2(95, _screenNameRect.offsetMin.y);
                _screenNameRect.offsetMax = new Vector2(0, _screenNameRect.offsetMax.y);

                _arrowFlipEffect.FlipVertical = false;

                // The null check covers the group destroyed in Start. If the name page was
                // showing, it is hidden and the texts are refreshed in case a name was just set.
                if(_screenNamePageGroup != null && _screenNamePageGroup.CurrentPage == _screenNamePage)
                {
                    _screenNamePageGroup.HideAll(null);
                    UpdateState();
                }
            }
        }

        public void HideScreenName()
        {
            ShowInventory(false);
        }

        /// <summary>
        /// Hiding first closes the inventory or name page, then pushes a hide request.
        /// </summary>
        public void SetVisible(bool visible)
        {
            if(visible)
            {
                ShowBars();
            }
            else
            {
                HideScreenName();
                HideBars();
            }
        }

        /// <summary>
        /// Opens the given sections without the banner animation and closes everything after 6
        /// seconds; the "notification" id lets ShowInventory cancel that delay.
        /// </summary>
        public void ShowNotification(InventoryState state)
        {
            _topBarInvertory.ChangeInventory(state);
            _playerButton.IsToggledOn = true;
            _modalBlocker.gameObject.SetActive(true);
            DOVirtual.DelayedCall(6f, () =>
              {
                    ShowInventory(false);
              }).SetId("notification");
        }

        /// <summary>
        /// Example: two HideBars leave the stack at 2. The first ShowBars drops it to 1 and
        /// returns, and the second reaches 0 and slides the bar back to y 0.
        /// </summary>
        public void ShowBars()
        {
            _hideStack = Mathf.Max(0, _hideStack-1);

            if (_hideStack!=0)
            {
                return;
            }
            
            var rect = transform as RectTransform;
            rect.DOAnchorPosY(0, 0.3f).SetEase(Ease.OutBounce);
        }

        /// <summary>
        /// Only the change from 0 to 1 starts the slide out to y 150.
        /// </summary>
        public void HideBars()
        {
            _hideStack++;

            if (_hideStack != 1)
            {
                return;
            }
            
            var rect = transform as RectTransform;
            rect.DOAnchorPosY(150, 0.3f).SetEase(Ease.InBack);
        }

        /// <summary>
        /// Shows placeholder text in place of the name until the player has a display name.
        /// </summary>
        private void UpdateState()
        {
            string screenname = _playerController.GetDisplayName();
            _screenNameText.text = _playerController.HasDisplayName() ? screenname : "Set a screen name";

            _levelText.text  = _playerController.GetLevel().ToString();
            _creditsText.text = _playerController.GetCredits().ToString();
        }

        private void UpdateHistoryState()
        {
            bool historyExists = _historyController.HasHistory();

            // Returning early avoids restarting the width tween when the state has not changed.
            if(_backButton.interactable == historyExists)  // Nothing to do here.
            {
                return;
            }

            _backButton.interactable = historyExists;

            // The button's flexible width animates to 0.2 when history exists, and to 0 to
            // collapse it, over 0.1 s.
            _backButtonLayout.DOFlexibleSize(historyExists ? new Vector2(0.2f, 1) : new Vector2(0, 1), 0.1f);
        }
    }
}
