/*
 * Three Zenject signals, each carrying one content object: a Character, a Sword or a MapLocation.
 * Each nested Trigger fires its own signal.
 */
using UnityEngine;
using Zenject;

namespace SeldeTra {
    public class CharacterDetailsViewedSignal : Signal<Common.Content.Character> {
        public class Trigger : TriggerBase {
        }
    }

    public class SwordDetailsViewedSignal : Signal<Common.Content.Sword> {
        public class Trigger : TriggerBase {
        }
    }

    public class MapLocationDetailsViewedSignal : Signal<Common.Content.MapLocation> {
        public class Trigger : TriggerBase {
        }
    }
}
