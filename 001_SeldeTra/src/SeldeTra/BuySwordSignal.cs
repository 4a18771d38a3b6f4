/*
 * Zenject signal carrying a Sword; its nested Trigger fires it.
 */
using UnityEngine;
using Zenject;

namespace SeldeTra {
    public class BuySwordSignal : Signal<Common.Content.Sword> {
        public class Trigger : TriggerBase {
        }
    }
}
