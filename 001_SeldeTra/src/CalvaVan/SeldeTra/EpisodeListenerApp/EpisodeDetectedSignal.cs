/*
 * Zenject signal that carries a detected AcrEpisode, fired through its nested Trigger.
 */
using Zenject;
using CalvaVan.Common;


namespace CalvaVan.SeldeTra.EpisodeListenerApp
{
    public class EpisodeDetectedSignal : Signal<AcrEpisode>
    {
        public class Trigger : TriggerBase
        {
        }
    }
}
