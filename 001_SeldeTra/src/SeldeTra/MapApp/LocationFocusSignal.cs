/*
 * Zenject signal carrying a MapLocation; its nested Trigger fires it.
 */
using UnityEngine;
using Zenject;
using Common.Content;

namespace SeldeTra.MapApp {
    public class LocationFocusSignal : Signal<Common.Content.MapLocation> {
        public class Trigger : TriggerBase {
        }
    }
}
