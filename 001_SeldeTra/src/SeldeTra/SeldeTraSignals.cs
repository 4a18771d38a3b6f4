using UnityEngine;
using Zenject;

namespace SeldeTra {
    /// <summary>
    /// Two Zenject signals carrying an app's SeldeTraSettings; nested Triggers fire them.
    /// </summary>
    public class QuavaVioWillLaunchSignal : Signal<SeldeTraSettings> {
        public class Trigger : TriggerBase {
        }
    }

    public class QuavaVioDidLaunchSignal : Signal<SeldeTraSettings> {
        public class Trigger : TriggerBase {
        }
    };
}
