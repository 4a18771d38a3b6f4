/*
 * Zenject MonoInstaller whose InstallBindings adds no bindings.
 */
using Zenject;

namespace SeldeTra.Browser
{
    public class BrowserInstaller : MonoInstaller
    {
        public override void InstallBindings()
        {
        }
    }
}
