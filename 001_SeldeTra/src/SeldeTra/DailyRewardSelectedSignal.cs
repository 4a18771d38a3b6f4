/*
 * Zenject signal carrying a string; its nested Trigger fires it.
 */
using UnityEngine;
using Zenject;

namespace SeldeTra {
    public class DailyRewardSelectedSignal : Signal<string> {
        public class Trigger : TriggerBase {
        }
    }
}
