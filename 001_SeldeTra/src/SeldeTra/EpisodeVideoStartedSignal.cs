/*
 * Zenject signal carrying an EpisodeVideo; its nested Trigger fires it.
 */
using UnityEngine;
using Zenject;

namespace SeldeTra {
    public class EpisodeVideoStartedSignal : Signal<Common.Content.EpisodeVideo> {
        public class Trigger : TriggerBase {
        }
    }
}
