/*
 * Shows registration progress by listening to a LoginPageGroupSequence and restyling each step
 * marker and connecting line whenever the active step changes.
 */
using CalvaVan.SeldeTra.Login;
using UnityEngine;
using UnityEngine.UI;

public class RegistrationStepsView : MonoBehaviour
{
    [SerializeField] RegistrationStep[] _steps = null;
    [SerializeField] Image[] _progressLines = null;
    [SerializeField] LoginPageGroupSequence _pageSequence = null;

    [SerializeField] Color _progressColor = Color.white;
    [SerializeField] Color _pendingColor = Color.white;
    
    int _currentStep;

    void Awake()
    {
        // Subscribed in Awake and removed in OnDestroy, so step changes are tracked even while
        // this view is disabled; OnEnable then redraws from the last step seen.
        _pageSequence.StepDidActivate += HandleStepChange;
    }

    void OnEnable()
    {
        UpdateState();
    }

    void OnDestroy()
    {
        _pageSequence.StepDidActivate -= HandleStepChange;
    }

    void HandleStepChange(int step)
    {
        _currentStep = step;
        UpdateState();
    }

    void UpdateState()
    {
        for (int i = 0; i < _steps.Length; i++)
        {
            var step = _steps[i];

            if (i < _currentStep)
            {
                step.SetCompleted();
            }
            else if (i == _currentStep)
            {
                step.SetCurrent();
            }
            else
            {
                step.SetPending();
            }
        }

        for (int i = 0; i < _progressLines.Length; i++)
        {
            var progressLine = _progressLines[i];
            progressLine.color = i <= _currentStep - 1 ? _progressColor : _pendingColor;
        }
    }
}
