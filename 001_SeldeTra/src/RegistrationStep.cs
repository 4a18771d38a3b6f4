/*
 * Styles one numbered step marker as pending, current or completed by applying the matching
 * StepSettings: the circle sprite, whether the number text shows, and its color.
 */
using Temple;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class RegistrationStep : MonoBehaviour
{
    [SerializeField] Image _circleImage = null;
    [SerializeField] TMP_Text _numberText = null;

    [SerializeField] StepSettings _pendingStep = null;
    [SerializeField] StepSettings _currentStep = null;
    [SerializeField] StepSettings _completedStep = null;

    public void SetCompleted()
    {
        ApplyStep(_completedStep);
    }

    public void SetPending()
    {
        ApplyStep(_pendingStep);
    }

    public void SetCurrent()
    {
        ApplyStep(_currentStep);
    }

    /// <summary>
    /// Applied whole each time, so a state change overwrites all three properties.
    /// </summary>
    void ApplyStep(StepSettings step)
    {
        _circleImage.SetNativeSprite(step.CircleSprite);
        _numberText.gameObject.SetActive(step.ShowText);
        _numberText.color = step.TextColor;
    }

    /// <summary>
    /// Inspector-editable look for one state; by default the number shows in white.
    /// </summary>
    [System.Serializable]
    public class StepSettings
    {
        public Sprite CircleSprite;
        public Color TextColor = Color.white;
        public bool ShowText = true;
    }
}
