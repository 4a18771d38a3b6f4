/*
 * Top-bar panel slid into place or out of view with DOTween. OpenedPosition stacks it below its
 * parent: e.g. an active parent of height 100 at 0 puts it at -100, while an inactive parent
 * contributes no height.
 */
using DG.Tweening;
using UnityEngine;

namespace CalvaVan.HomeOverlay {
public class Inventory : MonoBehaviour {
        [SerializeField]
        private InventoryState _state;
        [SerializeField]
        private Inventory _parentPanel;
        private RectTransform _panel;

        public bool IsActive { get; set; }

        public InventoryState State => _state;

        public float Height => IsActive ?  _panel.rect.height : 0;

        public float OpenedPosition => _parentPanel ? -_parentPanel.Height + _parentPanel.OpenedPosition : 0;

        private void Awake() {
            _panel = GetComponent<RectTransform>();
        }

        public Tweener Show() {
            IsActive = true;
            gameObject.SetActive(true);
            return _panel.DOAnchorPosY(OpenedPosition, 0.3f).SetEase(Ease.OutBounce);
        }

        public Tweener Hide() {
            IsActive = false;
            return _panel.DOAnchorPosY(_panel.rect.height + 10, 0.2f).SetEase(Ease.InBack).OnComplete(() => {
                gameObject.SetActive(false);
            });
        }

        public bool HasState(InventoryState state) {
            // True when every flag of this panel's state is also set in the given state; e.g. a
            // panel with A|B gives true for A|B|C and false for A.
            return (_state & state) == _state;
        }
    }
}
