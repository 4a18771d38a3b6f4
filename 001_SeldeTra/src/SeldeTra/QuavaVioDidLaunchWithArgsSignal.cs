/*
 * Zenject signal carrying QuavaVioLaunchArgs; its nested Trigger fires it.
 */
using UnityEngine;
using Zenject;

namespace SeldeTra {
    public class QuavaVioDidLaunchWithArgsSignal : Signal<QuavaVioLaunchArgs> {
        public class Trigger : TriggerBase {
        }
    }
}
