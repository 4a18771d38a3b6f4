/*
 * Zenject signal carrying a RewardCollection; its nested Trigger fires it.
 */
using UnityEngine;
using Zenject;

namespace SeldeTra {
    public class BuyChestSignal : Signal<Common.Content.RewardCollection> {
        public class Trigger : TriggerBase {
        }
    }
}
