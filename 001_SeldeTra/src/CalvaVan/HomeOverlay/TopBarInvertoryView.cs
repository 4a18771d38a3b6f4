/*
 * Switches the top bar between inventory states by animating its panels in one DOTween sequence.
 * All panels start inactive. ChangeInventory first hides, from last to first, each active panel
 * whose flags the new state lacks, and then shows, from first to last, each inactive panel that
 * fits it, so every hide finishes before any show begins.
 */
using DG.Tweening;
using FenveVia.Temple.UI;
using UnityEngine;

namespace CalvaVan.HomeOverlay {
    public class TopBarInvertoryView : MonoBehaviour {
        [SerializeField]
        private Inventory[] _panels;
        [SerializeField, Space(10)]
        private RectTransform _playerBanner;
        [SerializeField]
        private RectTransform _screenNameRect;
        [SerializeField]
        private RectTransform _creditsRect;
        [SerializeField]
        private UIFlipEffect _arrowFlipEffect;

        private InventoryState _currentState = 0;

        private void Awake() {
            for (int i = 0; i < _panels.Length; i++) {
                _panels[i].gameObject.SetActive(false);
            }
        }

        public void ChangeInventory(InventoryState state) {
            if (_currentState == state) return;
            _currentState = state;
            // Kills the previous sequence by its id so a fast second change doesn't run on top of
            // an unfinished one.
            DOTween.Kill(this);
            var seq = DOTween.Sequence();
            for (int i = _panels.Length - 1; i >= 0; i--) {
                if (_panels[i].IsActive && !_panels[i].HasState(state)) {
                    seq.Append(_panels[i].Hide());
                }
            }
            for (int i = 0; i < _panels.Length; i++) {
                if (_panels[i].IsActive == false && _panels[i].HasState(state)) {
                    seq.Append(_panels[i].Show());
                }
            }
            seq.SetId(this).Play();
        }
    }
}
