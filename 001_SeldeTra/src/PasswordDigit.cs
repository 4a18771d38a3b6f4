/*
 * Shows one entered PIN digit as a sprite and number with a pop-in scale tween, and can recolor
 * itself red to mark an error.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class PasswordDigit : MonoBehaviour
{
    [SerializeField] private Image _image = null;
    [SerializeField] private Image _outline = null;
    [SerializeField] private TMP_Text _numberText = null;
    [SerializeField] private Image _numberBackground = null;
    [SerializeField] private Color _defaultBackgroundColor;
    
    public void SetNumber(int number, Sprite sprite)
    {
        this._image.sprite = sprite;
        this._numberText.text = number.ToString();
        
        // Kills this digit's running tween without completing it and restarts from scale zero; the
        // tween id is this component so the next call can find it.
        DOTween.Kill(this, false);
        transform.localScale = Vector3.zero;
        transform.DOScale(1, 0.4f).SetEase(Ease.OutElastic).SetId(this);
    }

    public void SetError(bool error)
    {
        _numberBackground.color = error ? Color.red : _defaultBackgroundColor;
        _outline.color = error ? Color.red : Color.white;
    }
}
