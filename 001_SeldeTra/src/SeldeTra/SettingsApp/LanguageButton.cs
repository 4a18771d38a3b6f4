/*
 * A selectable language row. Its factory creates it with a language option and a click callback,
 * and it shows the option's name. A click calls the callback only while the row is not ticked.
 * SetActive is called from outside to tick or untick the row: it tints the box and, when ticking,
 * plays punch animations on the box and the mark.
 */
using System;
using Localization;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Zenject;
using DG.Tweening;
using GalnoRex;

namespace SeldeTra.SettingsApp
{
    public class LanguageButton : MonoBehaviour, IPointerClickHandler
    {
        /// <summary>
        /// Zenject factory; the option and the callback become the Construct arguments.
        /// </summary>
        public class Factory : Factory<GalnoRex.LanguageOptionVO, Action<GalnoRex.LanguageOptionVO>, LanguageButton>
        {
        }

        [Inject] private SoundManager _soundManager;
        [SerializeField] private SoundGroup _soundGroup;
        [SerializeField] private TMP_Text _description;
        [SerializeField] private Image _tickBox;
        [SerializeField] private Image _tickMark;

        private Action<LanguageOptionVO> _onClick;
        private LanguageOptionVO _option;

        [Inject]
        private void Construct(LanguageOptionVO languageOption, Action<LanguageOptionVO> onClicked)
        {
            _option = languageOption;
            // The GameObject name and the label both take the option's name.
            gameObject.name = _description.text = languageOption.name;
            _onClick = onClicked;
        }

        public LanguageOptionVO GetLanguageOption()
        {
            return _option;
        }

        public void SetActive(bool active)
        {
            _tickMark.enabled = active;
            // The colour fades over half a second, to white when ticked and to the unticked tint
            // otherwise.
            _tickBox.DOColor(active ? Color.white : new Color(0.75f, 0.66f, 0.57f), 0.5f);
            if (_tickMark.enabled)
            {
                // Rewind restores the start scale and position before Kill, so quick reselection
                // does not stack punch offsets.
                DOTween.Rewind(_tickBox.rectTransform);
                DOTween.Kill(_tickBox.rectTransform);
                _tickBox.rectTransform.DOPunchScale(new Vector3(-0.2f, 0.2f), 0.5f, 10).SetId(_tickBox.rectTransform);
                // The mark tweens share the box's rect transform as id, so one Rewind and Kill
                // resets all three.
                _tickMark.transform.DOPunchPosition(new Vector3(0f, 10), 1.0f, 10, 1f).SetId(_tickBox.rectTransform);
                _tickMark.transform.DOPunchScale(new Vector3(-0.5f, 0.5f), 0.5f, 5).SetId(_tickBox.rectTransform);
            }
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            // Clicking the selected option does nothing; the tick mark's enabled state serves as
            // the selection flag.
            if (!_tickMark.enabled)
            {
                if (_soundManager != null)
                {
                    _soundManager.PlaySfx(_soundGroup.GetClip());
                }
                if (_onClick != null)
                {
                    _onClick(_option);
                }
            }
        }
    }
}
