/*
 * Slides the bottom bar in and out on overlay-visibility signals and forwards home-button clicks
 * to the home overlay controller. Construct stores the signals and registers this view on the
 * controller, and OnEnable and OnDisable pair each subscription with its removal. Hide requests
 * are counted: only the first Hide animates the bar down and clears the home indicator, and only
 * the Show that brings the count back to zero animates it up.
 */
using DG.Tweening;
using SeldeTra.HomeOverlay;
using CalvaVan.HomeOverlay;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

public class BottomBarView : MonoBehaviour {
    [SerializeField] private Button _homeButton;
    [SerializeField]
    private GameObject _homeButtonIndicator;
    private HomeOverlayController _homeOverlayController;

    /// <summary>
    /// Number of outstanding Hide calls; e.g. Hide, Hide, Show leaves 1, so the bar stays down
    /// until one more Show.
    /// </summary>
    private int _hideStack = 0;
    private SetOverlayVisibleSignal _setOverlayVisibleSignal;
    private ShowHomeButtonIndicatorSignal _homeButtonIndicatorSignal;

    [Inject]
    private void Construct(HomeOverlayController homeOverlayController,
        SetOverlayVisibleSignal hideOverlaySignal,
        ShowHomeButtonIndicatorSignal homeButtonIndicatorSignal) {
        _homeOverlayController = homeOverlayController;
        _homeOverlayController.BottomBarView = this;
        _homeButtonIndicatorSignal = homeButtonIndicatorSignal;

        _setOverlayVisibleSignal = hideOverlaySignal;
    }

    private void OnEnable() {
        _homeButton.onClick.AddListener(HomeButtonPressed);
        _setOverlayVisibleSignal.Event += SetVisible;
        _homeButtonIndicatorSignal.Event += ShowHomeButtonIndicator;
    }

    private void OnDisable() {
        _homeButton.onClick.RemoveListener(HomeButtonPressed);
        _setOverlayVisibleSignal.Event -= SetVisible;
        _homeButtonIndicatorSignal.Event -= ShowHomeButtonIndicator;
    }

    public void SetVisible(bool visible) {
        if (visible) {
            Show();
        } else {
            Hide();
        }
    }

    private void ShowHomeButtonIndicator(bool visible) {
        if (_homeButtonIndicator != null) {
            _homeButtonIndicator.SetActive(visible);
        }
    }

    private void Show() {
        // Clamped at zero so a Show with no pending Hide can't drive the count negative and
        // swallow the next Hide.
        _hideStack = Mathf.Max(0, _hideStack - 1);
        if (_hideStack != 0) 
            return;

        var rt = transform as RectTransform;
        rt.DOAnchorPosY(0f, 0.3f).SetEase(Ease.OutBack);
    }

    private void Hide() {
        _hideStack++;
        if (_hideStack != 1) 
            return;

        var rt = transform as RectTransform;
        rt.DOAnchorPosY(-160f, 0.3f).SetEase(Ease.InBack);

        ShowHomeButtonIndicator(false);
    }

    private void HomeButtonPressed() {
        _homeOverlayController.GoHome();
    }
}
