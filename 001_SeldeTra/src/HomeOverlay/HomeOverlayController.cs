/*
 * Slides the home overlay's elements in and out and handles the Home button. Each BottomBarView
 * registers itself with the single HomeOverlayController in Start and leaves in OnDestroy. The
 * controller's SetVisible passes a flag to every registered element; GlobalInstaller also binds
 * SetOverlayVisibleCommand to that method. A press on Home reaches GoHome, which fires the
 * indicator trigger with false and then launches the start app. While enabled, the bar follows the
 * ShowHomeButtonIndicatorSignal to show or hide its indicator, and it hides the indicator when an
 * app launches.
 */
using System.Collections.Generic;
using DG.Tweening;
using SeldeTra;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace HomeOverlay {
    public class BottomBarView : MonoBehaviour, IHomeOverlayElement {
        [SerializeField]
        private Button _homeButton;

        [SerializeField]
        private GameObject _homeButtonIndicator;

        private HomeOverlayController _homeOverlayController;

        private ShowHomeButtonIndicatorSignal _homeButtonIndicatorSignal;

        private QuavaVioDidLaunchSignal _appDidLaunchSignal;

        private int _hideStack;

        [Inject]
        private void Construct(HomeOverlayController homeOverlayController,
            ShowHomeButtonIndicatorSignal homeButtonIndicatorSignal, QuavaVioDidLaunchSignal appDidLaunchSignal) {
            _homeOverlayController = homeOverlayController;
            _homeButtonIndicatorSignal = homeButtonIndicatorSignal;
            _appDidLaunchSignal = appDidLaunchSignal;
        }

        /// <summary>
        /// Registers in Start, after injection has set the controller, so the element then follows
        /// the overlay's SetVisible calls.
        /// </summary>
        private void Start() {
            _homeOverlayController.AddOverlayElement(this);
        }

        private void OnEnable() {
            _homeButton.onClick.AddListener(HomeButtonPressed);
            _homeButtonIndicatorSignal.Event += ShowHomeButtonIndicator;
            _appDidLaunchSignal.Event += HandleAppDidLaunch;
        }

        private void OnDisable() {
            _homeButton.onClick.RemoveListener(HomeButtonPressed);
            _homeButtonIndicatorSignal.Event -= ShowHomeButtonIndicator;
            _appDidLaunchSignal.Event -= HandleAppDidLaunch;
        }

        /// <summary>
        /// The check covers an instance that was never injected, where Construct never ran and the
        /// controller is null.
        /// </summary>
        private void OnDestroy() {
            if (_homeOverlayController != null) {
                _homeOverlayController.RemoveOverlayElement(this);
            }
        }

        public void SetVisible(bool visible) {
            if (visible) {
                Show();
            } else {
                Hide();
            }
        }

        /// <summary>
        /// Any app launch hides the indicator, whichever app was launched.
        /// </summary>
        private void HandleAppDidLaunch(SeldeTraSettings app) {
            ShowHomeButtonIndicator(false);
        }

        private void ShowHomeButtonIndicator(bool visible) {
            // The indicator is optional; with none assigned, the signal has no effect.
            if (_homeButtonIndicator != null) {
                _homeButtonIndicator.SetActive(visible);
            }
        }

        private void Show() {
            var t = transform as RectTransform;
            // Slides the bar to anchored Y 0 over 0.3 s; OutBack overshoots a little before it
            // settles.
            t.DOAnchorPosY(0, .3f).SetEase(Ease.OutBack);
        }

        private void Hide() {
            var t = transform as RectTransform;
            // Moves the bar 160 units below its shown position. Hiding also clears the indicator,
            // so it is off when the bar shows again.
            t.DOAnchorPosY(-160, .3f).SetEase(Ease.InBack);
            ShowHomeButtonIndicator(false);
        }

        private void HomeButtonPressed() {
            _homeOverlayController.GoHome();
        }
    }
}


namespace HomeOverlay {
    public class SetOverlayVisibleCommand : Command<bool> { }

    public class HomeOverlayController {
        private readonly AppController _appController;
        /// <summary>
        /// Being a set means an element added twice is stored once and gets a single SetVisible
        /// call for each change.
        /// </summary>
        private readonly HashSet<IHomeOverlayElement> _overlayElements;
        private ShowHomeButtonIndicatorSignal.Trigger _showIndicatorTrigger;

        public HomeOverlayController(AppController appController,
            ShowHomeButtonIndicatorSignal.Trigger showIndicatorTrigger) {
            _appController = appController;
            _showIndicatorTrigger = showIndicatorTrigger;
            _overlayElements = new HashSet<IHomeOverlayElement>();
        }

        public void GoHome() {
            // Fires the trigger first, so listeners hide the indicator before the start app
            // launches.
            _showIndicatorTrigger.Fire(false);
            _appController.LaunchStartQuavaVio(false);
        }

        public void SetVisible(bool visible) {
            SetElementsVisisble(visible);
        }

        public void AddOverlayElement(IHomeOverlayElement element) {
            _overlayElements.Add(element);
        }

        public void RemoveOverlayElement(IHomeOverlayElement element) {
            _overlayElements.Remove(element);
        }

        /// <summary>
        /// Goes through every registered element, with no order, so each element sets its own
        /// visibility.
        /// </summary>
        private void SetElementsVisisble(bool visible) {
            foreach (var overlayElement in _overlayElements) {
                overlayElement.SetVisible(visible);
            }
        }
    }
}


namespace HomeOverlay {
    public class HomeOverlayInstaller : MonoInstaller {
        public override void InstallBindings() {
        }
    }
}
