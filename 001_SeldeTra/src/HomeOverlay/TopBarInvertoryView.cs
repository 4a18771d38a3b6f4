/*
 * Moves a set of inventory panels between states, each panel reporting whether a state includes
 * it. ChangeInventory hides the active panels that leave the new state and shows the inactive
 * panels that join it, all in one DOTween sequence. The sequence is tagged with this view.
 */
using DG.Tweening;
using EnhancedUI.EnhancedScroller;
using FenveVia.Temple.UI;
using TMPro;
using UnityEngine;

namespace HomeOverlay
{
    public class TopBarInvertoryView : MonoBehaviour
    {
        #region Serialized Fields

        [SerializeField] private Inventory[] _panels;

        [SerializeField, Space(10)] private RectTransform _playerBanner;
        [SerializeField] private RectTransform _screenNameRect;
        [SerializeField] private RectTransform _creditsRect;
        [SerializeField] private UIFlipEffect _arrowFlipEffect;

        #endregion

        private InventoryState _currentState;

        private void Awake()
        {
            for (int i = 0; i < _panels.Length; i++)
            {
                // Every panel starts hidden, and ChangeInventory then shows only the panels that
                // belong to a state.
                _panels[i].gameObject.SetActive(false);
            }
        }

        public void ChangeInventory(InventoryState state)
        {
            // A repeat of the current state does nothing; _currentState starts at the enum's
            // default value.
            if (_currentState == state) return;
            _currentState = state;

            // Stops any sequence this view started earlier, so a new transition doesn't run on top
            // of the old one.
            DOTween.Kill(this);

            var seq = DOTween.Sequence();

            // animate out (reverse direction, so we leave room for the sliding to work
            for (int i = _panels.Length - 1; i >= 0; i--)
            {
                if (_panels[i].IsActive && !_panels[i].HasState(state))
                {
                    // Append queues each hide after the previous one, and the shows below start
                    // only after all hides finish.
                    seq.Append(_panels[i].Hide());
                }
            }

            // animate in
            for (int i = 0; i < _panels.Length; i++)
            {
                if (!_panels[i].IsActive && _panels[i].HasState(state))
                {
                    seq.Append(_panels[i].Show());
                }
            }

            seq.SetId(this).Play();
        }
    }
}
