/*
 * Zenject signal without payload; its nested Trigger fires it.
 */
using UnityEngine;
using Zenject;

namespace SeldeTra {
    public class InventoryViewedSignal : Signal {
        public class Trigger : TriggerBase {
        }
    }
}
