/*
 * Zenject signal carrying a uint; its nested Trigger fires it.
 */
using UnityEngine;
using Zenject;

namespace SeldeTra {
    public class MapLocationItemFoundSignal : Signal<uint> {
        public class Trigger : TriggerBase {
        }
    }
}
