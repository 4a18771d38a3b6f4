/*
 * Handles the home button: GoHome clears the home-button indicator through its signal trigger and
 * then calls LaunchStartQuavaVio on the app controller.
 */
using CalvaVan;
using CalvaVan.HomeOverlay;

namespace SeldeTra.HomeOverlay {
    public class HomeOverlayController {

        private readonly AppController _appController;
        private ShowHomeButtonIndicatorSignal.Trigger _showIndicatorTrigger;

        /// <summary>
        /// Set by BottomBarView when it is injected; null until then.
        /// </summary>
        public BottomBarView BottomBarView { get; set; }

        public HomeOverlayController(AppController appController,
            ShowHomeButtonIndicatorSignal.Trigger showIndicatorTrigger) {
            _appController = appController;
            _showIndicatorTrigger = showIndicatorTrigger;
        }

        public void GoHome() {
            _showIndicatorTrigger.Fire(false);
            _appController.LaunchStartQuavaVio();
        }
    }
}
