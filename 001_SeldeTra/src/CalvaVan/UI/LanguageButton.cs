/*
 * Draws one selectable language entry. Setup gives it a label and an index, and SetActive shows or
 * hides its tick with DOTween animation. A click on an unticked entry raises onClicked with the
 * index, so a listener can pick that language and update the ticks.
 */
using System;
using DG.Tweening;
using DG.Tweening.Core;
using DG.Tweening.Core.Enums;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.UI;

namespace CalvaVan.UI
{
    public class LanguageButton : MonoBehaviour, IPointerClickHandler
    {
        /// <summary>
        /// UnityEvent subclass marked Serializable so the inspector can show it and wire its int
        /// listeners.
        /// </summary>
        [Serializable]
        public class OnClicked : UnityEvent<int> { }


        [SerializeField]
        private TMP_Text _description;
        [SerializeField]
        private Image _tickBox;
        [SerializeField]
        private Image _tickMark;
        [SerializeField]
        private int _index;

        [SerializeField]
        public OnClicked onClicked = new OnClicked();

        public void Setup(string language, int index)
        {
            _description.text = gameObject.name = language;
            _index = index;
        }

        public void SetActive(bool active)
        {
            _tickMark.enabled = active;

            // Tweens the box to white when active and to the fixed inactive tint otherwise, over
            // half a second.
            _tickBox.DOColor(active ? Color.white : new Color(0.75f, 0.66f, 0.57f), .5f);

            if (_tickMark.enabled) 
            {
                // All three punch tweens are tagged with the rect transform as id. Rewinding and
                // killing that id first restores the start values, so repeated activations do not
                // stack punches that drift scale or position.
                DOTween.Rewind(_tickBox.rectTransform);
                DOTween.Kill(_tickBox.rectTransform);

                _tickBox.rectTransform.DOPunchScale(new Vector3(-.2f, .2f), .5f).SetId(_tickBox.rectTransform);
                _tickMark.transform.DOPunchPosition(new Vector3(0, 10), 1).SetId(_tickBox.rectTransform);
                _tickMark.transform.DOPunchScale(new Vector3(-.5f, .5f), .5f, 5).SetId(_tickBox.rectTransform);
            }
        }

        /// <summary>
        /// From interface
        /// </summary>
        public void OnPointerClick(PointerEventData eventData)
        {
            //Language already set, don't continue
            if (_tickMark.enabled)
                return;

            if (onClicked != null)
            {
                onClicked.Invoke(_index);
            }
        }
    }
}
