/*
 * ScriptableObject installer, creatable from the asset menu, that binds the player and adventure
 * job controllers and five job signals with their triggers. Each controller is bound to its own
 * type and to all its interfaces as one single instance.
 */
using CalvaVan.Common.Signals;
using UnityEngine;
using Zenject;

namespace CalvaVan.SeldeTra.ForHireApp
{   
    [CreateAssetMenu(fileName = "ForHireGlobalInstaller", menuName = "Installers/ForHireGlobalInstaller")]
    internal class ForHireGlobalInstaller : ScriptableObjectInstaller
    {
	    public override void InstallBindings()
        {
            // AsSingle gives one instance per container, so every view and item shares the same
            // job state.
            Container.BindAllInterfacesAndSelf<PlayerJobController>().To<PlayerJobController>().AsSingle();
            Container.BindAllInterfacesAndSelf<AdventureJobController>().To<AdventureJobController>().AsSingle();
            
            // Each signal is paired with its trigger binding, so components can both subscribe to
            // it and fire it.
            Container.BindSignal<PlayerJobsUpdatedSignal>();
            Container.BindTrigger<PlayerJobsUpdatedSignal.Trigger>();

            Container.BindSignal<PlayerJobStartedSignal>();
            Container.BindTrigger<PlayerJobStartedSignal.Trigger>();

            Container.BindSignal<PlayerJobCompletedSignal>();
            Container.BindTrigger<PlayerJobCompletedSignal.Trigger>();

            Container.BindSignal<AdventureJobStartedSignal>();
            Container.BindTrigger<AdventureJobStartedSignal.Trigger>();

            Container.BindSignal<AdventureJobCompletedSignal>();
            Container.BindTrigger<AdventureJobCompletedSignal.Trigger>();
        }
    }
}
