/*
 * Shows the splash page when the will-launch signal fires and hides every page in the group when
 * the did-launch signal fires. Construct stores the injected signals, and the handlers stay
 * subscribed only while the component is enabled.
 */
using SeldeTra;
using CalvaVan.UI;
using UnityEngine;
using Zenject;

namespace HomeOverlay
{
    public class SplashScreenView : MonoBehaviour
    {
        #region Serialized Fields

        [SerializeField]
        private PageGroup _pageGroup;
        
        [SerializeField]
        private Page _splashPage;

        #endregion

        private QuavaVioWillLaunchSignal _appWillLaunchSignal;
        private QuavaVioDidLaunchSignal _quavaVioDidLaunchSignal;

        #region Build

        [Inject]
        public void Construct(QuavaVioWillLaunchSignal appWillLaunchSignal, QuavaVioDidLaunchSignal quavaVioDidLaunchSignal)
        {
            _appWillLaunchSignal = appWillLaunchSignal;
            _quavaVioDidLaunchSignal = quavaVioDidLaunchSignal;
        }

        #endregion
        
        #region Behaviour

        private void OnEnable()
        {
            // Relies on Construct having run before this first enable; the signal fields are null
            // until then.
            _appWillLaunchSignal.Event += ShowSplashScreen;
            _quavaVioDidLaunchSignal.Event += HideSplashScreen;
        }

        private void OnDisable()
        {
            _appWillLaunchSignal.Event -= ShowSplashScreen;
            _quavaVioDidLaunchSignal.Event -= HideSplashScreen;
        }

        /// <summary>
        /// The settings argument is ignored; the group just switches to the splash page.
        /// </summary>
        private void ShowSplashScreen(SeldeTraSettings obj)
        {
            _pageGroup.SetCurrentPage(_splashPage);
        }
    
        private void HideSplashScreen(SeldeTraSettings obj)
        {
            _pageGroup.HideAll();
        }

        #endregion
    }
}
