/*
 * Sets the objective icon and instruction, then pops the image in. Its 1.25 second delay is
 * shorter than StepActionView's 1.5, so the scene objective appears before the action objective.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Zenject;
using CalvaVan;

public class StepObjectiveView : MonoBehaviour
{
    [SerializeField]
    private Image _image;
    
    [SerializeField]
    private TMP_Text _stepText;

    public void Init(Sprite icon, string instruction)
    {
        _image.sprite = icon;
        _stepText.text = instruction;

        Vector3 scale = Vector3.one;
        _image.rectTransform.localScale = Vector3.zero;
        _image
            .rectTransform
            .DOScale(scale, 0.25f)
            .SetDelay(1.25f)
            .SetEase(Ease.OutBack);
    }
}
