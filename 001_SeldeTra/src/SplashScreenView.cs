/*
 * Drives a page group from two launch signals, subscribing in OnEnable and unsubscribing in
 * OnDisable, so a launch signalled while the view is disabled leaves the pages unchanged. OnEnable
 * needs the signals already injected, or subscribing throws a NullReferenceException. Both
 * handlers ignore the settings argument the signals carry.
 */
using CalvaVan;
using CalvaVan.Common.Signals;
using CalvaVan.SeldeTra;
using CalvaVan.UI;
using UnityEngine;
using Zenject;

/// <summary>
/// Shows the splash page while a quavavio launches and hides every page once it has launched.
/// </summary>
public class SplashScreenView : MonoBehaviour {
    [SerializeField]
    private PageGroup _pageGroup;
    [SerializeField]
    private Page _splashPage;
   
    private QuavaVioWillLaunchSignal _appWillLaunchSignal;
    private QuavaVioDidLaunchSignal _quavaVioDidLaunchSignal;

    [Inject]
    public void Construct(QuavaVioWillLaunchSignal appWillLaunchSignal,
        QuavaVioDidLaunchSignal quavaVioDidLaunchSignal) {
        _appWillLaunchSignal = appWillLaunchSignal;
        _quavaVioDidLaunchSignal = quavaVioDidLaunchSignal;
    }

    private void OnEnable() {
        _appWillLaunchSignal.Event += ShowSplashScreen;
        _quavaVioDidLaunchSignal.Event += HideSplashScreen;
    }

    private void OnDisable() {
        _appWillLaunchSignal.Event -= ShowSplashScreen;
        _quavaVioDidLaunchSignal.Event -= HideSplashScreen;
    }

    private void ShowSplashScreen(SeldeTraSettings obj) {
        _pageGroup.SetCurrentPage(_splashPage);
    }

    private void HideSplashScreen(SeldeTraSettings obj) {
        _pageGroup.HideAll();
    }
}
