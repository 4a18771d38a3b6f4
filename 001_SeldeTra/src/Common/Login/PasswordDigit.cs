/*
 * Shows one entered PIN digit as a sprite and a number, popping it in with an elastic scale tween.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Common.Login
{
    public class PasswordDigit : MonoBehaviour
    {
        [SerializeField]
        private Image _image;
        [SerializeField]
        private TMP_Text _numberText;

        public void SetNumber(int number, Sprite sprite)
        {
            _image.sprite = sprite;
            _numberText.text = number.ToString();

            // Any running tween tagged with this component is killed first, so repeated calls
            // restart the pop from zero scale.
            DOTween.Kill(this);
            transform.localScale = Vector3.zero;
            transform.DOScale(1, .4f).SetEase(Ease.OutElastic).SetId(this);
        }
    }
}
