/*
 * A sliding inventory panel that can sit below a parent panel. When shown, a panel moves to a Y
 * made from its parent chain. The parent's OpenedPosition minus the parent's height, where an
 * inactive parent counts as height 0. Example: an active parent at 0 with height 100 puts the
 * child at -100; a panel with no parent opens at 0.
 */
using DG.Tweening;
using UnityEngine;

namespace HomeOverlay {
    public class Inventory : MonoBehaviour {
        [SerializeField]
        private InventoryState _state;

        [SerializeField]
        private Inventory _parentPanel;

        private RectTransform _panel;

        public bool IsActive { get; set; }

        public InventoryState State {
            get { return _state; }
        }

        public float Height {
            get { return IsActive ? _panel.rect.height : 0; }
        }

        public float OpenedPosition {
            get { return _parentPanel ? -_parentPanel.Height + _parentPanel.OpenedPosition : 0f; }
        }

        private void Awake() {
            _panel = GetComponent<RectTransform>();
        }

        public Tweener Show() {
            IsActive = true;
            gameObject.SetActive(true);
            // OpenedPosition is read when Show is called, so a parent that changes size later does
            // not move a panel already shown.
            return _panel.DOAnchorPosY(OpenedPosition, .3f).SetEase(Ease.OutBounce);
        }

        public Tweener Hide() {
            IsActive = false;
            // Moves the panel up by its own height plus 10, then deactivates it when the tween
            // ends. IsActive is false at once, so panels below it lose its height right away.
            return
                _panel.DOAnchorPosY(_panel.rect.height + 10, .2f).SetEase(Ease.InBack)
                    .OnComplete(() => gameObject.SetActive(false));
        }

        /// <summary>
        /// True when every flag in this panel's state is also set in the argument. Example: own
        /// 0b01, argument 0b11 gives true; argument 0b10 gives false. A panel with zero state
        /// always matches.
        /// </summary>
        public bool HasState(InventoryState state) {
            return (_state & state) == _state;
        }
    }
}
