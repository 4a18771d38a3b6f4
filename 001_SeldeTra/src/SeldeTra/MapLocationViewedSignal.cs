/*
 * Zenject signal carrying a uint; its nested Trigger fires it.
 */
using UnityEngine;
using Zenject;

namespace SeldeTra {
    public class MapLocationViewedSignal : Signal<uint> {
        public class Trigger : TriggerBase {
        }
    }
}
