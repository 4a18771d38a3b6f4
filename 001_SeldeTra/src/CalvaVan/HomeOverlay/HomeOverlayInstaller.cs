/*
 * Zenject installer whose InstallBindings registers no bindings.
 */
using SeldeTra.HomeOverlay;
using Zenject;

namespace CalvaVan.HomeOverlay {
    public class HomeOverlayInstaller:MonoInstaller {
        public override void InstallBindings() {
        }
    }
}
