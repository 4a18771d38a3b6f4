/*
 * Zenject signal carrying a VlogVideo; its nested Trigger fires it.
 */
using UnityEngine;
using Zenject;

namespace SeldeTra {
    public class VlogVideoStartedSignal : Signal<Common.Content.VlogVideo> {
        public class Trigger : TriggerBase {
        }
    }
}
