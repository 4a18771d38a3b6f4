/*
 * On injection, subscribes to the launch-with-arguments signal, and unsubscribes on destroy. Null
 * arguments invoke the argument-free UnityEvent; anything else is forwarded to the typed event, so
 * both are set up in the Inspector.
 */
using UnityEngine;
using UnityEngine.Events;
using Zenject;
using UnityEngine.Serialization;

namespace SeldeTra {

    public class QuavaVioLaunchListener : MonoBehaviour {

        [SerializeField] UnityEvent _onSceneLoadedWithoutArgs;
        [FormerlySerializedAs("OnSceneLoadedWithArgs")]
        [SerializeField] LauchArgsEvent _onSceneLoadedWithArgs = new LauchArgsEvent();

        private QuavaVioDidLaunchWithArgsSignal _appDidLaunchWithArgsSignal;

        [Inject]
        private void Construct(QuavaVioDidLaunchWithArgsSignal appDidLaunchWithArgsSignal) {
            _appDidLaunchWithArgsSignal = appDidLaunchWithArgsSignal;
            _appDidLaunchWithArgsSignal.Event += HandleAppDidLaunch;
        }

        /// <summary>
        /// Relies on Construct having run; otherwise the signal field is still null here.
        /// </summary>
        private void OnDestroy() {
            _appDidLaunchWithArgsSignal.Event -= HandleAppDidLaunch;
        }

        /// <summary>
        /// A concrete serializable subclass lets Unity show and store the generic UnityEvent in the
        /// Inspector.
        /// </summary>
        [System.Serializable]
        public class LauchArgsEvent : UnityEvent<QuavaVioLaunchArgs> {}

        private void HandleAppDidLaunch(QuavaVioLaunchArgs launchArgs) {
            if (launchArgs == null) {
                _onSceneLoadedWithoutArgs.Invoke();
            }
            else {
                _onSceneLoadedWithArgs.Invoke(launchArgs);
            }
        }
    }
}
