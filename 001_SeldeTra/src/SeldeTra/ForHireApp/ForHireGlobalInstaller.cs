/*
 * Registers the two job controllers as single shared instances, bound to themselves and all their
 * interfaces, and creates the job validator eagerly when the container starts.
 */
using CalvaVan.Utils;
using UnityEngine;
using Zenject;

namespace SeldeTra.ForHireApp
{
    [CreateAssetMenu(fileName = "ForHireGlobalInstaller", menuName = "Installers/ForHireGlobalInstaller")]
    class ForHireGlobalInstaller : ScriptableObjectInstaller
    {
        public override void InstallBindings()
        {
            Container.BindAllInterfacesAndSelf<PlayerJobController>().To<PlayerJobController>().AsSingle();
            // A single instance means the login subscription made in Construct exists only once.
            Container.BindAllInterfacesAndSelf<AdventureJobController>().To<AdventureJobController>().AsSingle();

            Container.BindAllAsSingle<JobValidator>().NonLazy();
        }
    }
}
