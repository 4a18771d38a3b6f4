/*
 * Zenject installer whose InstallBindings override registers no bindings.
 */
using DG.Tweening;
using SeldeTra.History;
using Zenject;

namespace CalvaVan.SeldeTra.LaunchpadApp
{
    public class LaunchAppInstaller : MonoInstaller
    {
        public override void InstallBindings()
        {
        }
    }
}
