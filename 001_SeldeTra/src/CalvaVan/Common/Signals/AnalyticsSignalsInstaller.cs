/*
 * Registers three analytics signals with the Zenject container, each with its nested Trigger, so
 * components can inject a trigger to fire a signal and other code can subscribe to it.
 */
using UnityEngine;
using Zenject;

namespace CalvaVan.Common.Signals
{
	[CreateAssetMenu(fileName = "AnalyticsSignalsInstaller", menuName = "Installers/AnalyticsSignalsInstaller")]
	public class AnalyticsSignalsInstaller : ScriptableObjectInstaller
	{
		public override void InstallBindings()
		{
            // Each BindSignal is paired with a BindTrigger for that same signal's Trigger type.
            Container.BindSignal<InteractionSignal>();
			Container.BindTrigger<InteractionSignal.Trigger>();
			Container.BindSignal<AppPageSignal>();
			Container.BindTrigger<AppPageSignal.Trigger>();
            Container.BindSignal<SwordFilteredSearchSignal>();
            Container.BindTrigger<SwordFilteredSearchSignal.Trigger>();
		}
	}
}
