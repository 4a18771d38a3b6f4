/*
 * Zenject signal carrying a MapLocation; its nested Trigger fires it.
 */
using UnityEngine;
using Zenject;

namespace SeldeTra {
    public class MapLocationExploredSignal : Signal<Common.Content.MapLocation> {
        public class Trigger : TriggerBase {
        }
    }
}
