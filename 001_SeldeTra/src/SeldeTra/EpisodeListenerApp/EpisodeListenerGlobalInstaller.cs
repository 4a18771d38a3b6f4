/*
 * Binds the app-wide parts of episode listening. AskMicrophonePermission is created eagerly so it
 * can hook the app-initialized signal. Both episode signals are bound with their triggers, so the
 * controller can fire them and views can subscribe.
 */
using CalvaVan.Utils;
using Zenject;
using UnityEngine;

namespace SeldeTra.EpisodeListenerApp
{
    [CreateAssetMenu(fileName = "EpisodeListenerGlobalInstaller", menuName = "Installers/EpisodeListenerGlobalInstaller")]
    public class EpisodeListenerGlobalInstaller : ScriptableObjectInstaller
    {
        public override void InstallBindings()
        {
            Container.BindAllAsSingle<AskMicrophonePermission>().NonLazy();
            
            Container.BindSignal<EpisodeDetectedSignal>();
            Container.BindTrigger<EpisodeDetectedSignal.Trigger>();
            
            Container.BindSignal<EpisodeDetectionFailedSignal>();
            Container.BindTrigger<EpisodeDetectionFailedSignal.Trigger>();
        }
    }
}
