/*
 * Zenject signal that carries a failure reason code, fired through its nested Trigger.
 */
using Zenject;


namespace CalvaVan.SeldeTra.EpisodeListenerApp
{
    public class EpisodeDetectionFailedSignal : Signal<string>
    {
        public class Trigger : TriggerBase
        {
        }
    }
}
