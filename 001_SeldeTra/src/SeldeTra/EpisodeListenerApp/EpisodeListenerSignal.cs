/*
 * Declares the two episode signals. Detection carries the matched AcrEpisode, and failure carries
 * a reason string such as "None" or "NoMic". Each has a Trigger used to fire it.
 */
using Common.Content;
using Zenject;

namespace SeldeTra.EpisodeListenerApp
{
    public class EpisodeDetectedSignal : Signal<AcrEpisode>
    {
        public new class Trigger : TriggerBase
        {
        }
    }

    public class EpisodeDetectionFailedSignal : Signal<string>
    {
        public new class Trigger : TriggerBase
        {
        }
    }
}
