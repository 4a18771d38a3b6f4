/*
 * Zenject signals carrying a bool: one sets the bottom bar's visibility, the other the home-button
 * indicator.
 */
using Zenject;

namespace CalvaVan.HomeOverlay {
    public class SetOverlayVisibleSignal : Signal<bool> {
        public class Trigger : TriggerBase {
        }
    }
    
    public class ShowHomeButtonIndicatorSignal : Signal<bool> {
        public class Trigger : TriggerBase {
        }
    }
}
