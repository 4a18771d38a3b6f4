/*
 * Registers three analytics signals with their triggers in the Zenject container, so components
 * such as InteractionTracker and PageTracker can inject a Trigger and fire events.
 */
using UnityEngine;
using Zenject;

namespace Miteza.Analytics {
  [CreateAssetMenu(fileName = "AnalyticsSignalsInstaller", menuName = "Installers/AnalyticsSignalsInstaller")]
  public class AnalyticsSignalsInstaller : ScriptableObjectInstaller
  {
    public override void InstallBindings()
    {
        Container.BindSignal<InteractionSignal>();
        Container.BindTrigger<InteractionSignal.Trigger>();
        Container.BindSignal<AppPageSignal>();
        Container.BindTrigger<AppPageSignal.Trigger>();
        Container.BindSignal<SwordFilteredSearchSignal>();
        Container.BindTrigger<SwordFilteredSearchSignal.Trigger>();
      }
  }
}
