/*
 * Full-screen blocker for modals that fades in to 0.9 alpha and sends clicks to one callback. Hide
 * removes that callback and fades to 0, then deactivates the object. All tweens share the string
 * id "blocker", so a new Show or Hide cancels one still running.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace HomeOverlay {
    public class ModalBlocker : MonoBehaviour {
        private Graphic _graphic;

        private Button _button;

        public void Show(UnityAction onClick) {
            gameObject.SetActive(true);
            // Kills any tween with the id "blocker", from any object using it, so a fade-out still
            // running can't deactivate the blocker after Show.
            DOTween.Kill("blocker");
            GetGraphic()
                .DOFade(.9f, .3f)
                .SetId("blocker");
            // Clears earlier listeners, so only the latest callback runs on a click.
            GetButton().onClick.RemoveAllListeners();
            GetButton().onClick.AddListener(onClick);
        }

        public void Hide() {
            // Does nothing if already inactive. Listeners are removed at once, so clicks during
            // the fade-out reach nothing.
            if (gameObject.activeSelf) {
                GetButton().onClick.RemoveAllListeners();
                DOTween.Kill("blocker");
                GetGraphic()
                    .DOFade(0f, .3f)
                    .SetId("blocker")
                    .OnComplete(() => gameObject.SetActive(false));
            }
        }

        /// <summary>
        /// Found on first use instead of in Awake, so Show works even if called before this object
        /// has ever been active.
        /// </summary>
        private Graphic GetGraphic() {
            if (_graphic == null) {
                _graphic = GetComponent<Graphic>();
            }

            return _graphic;
        }

        private Button GetButton() {
            if (_button == null) {
                _button = GetComponent<Button>();
            }

            return _button;
        }
    }
}
