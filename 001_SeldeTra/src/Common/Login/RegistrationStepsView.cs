/*
 * Keeps a row of registration step markers and connecting lines in sync with a
 * LoginPageGroupSequence. It subscribes to StepDidActivate in Awake and unsubscribes in OnDestroy.
 * Each reported step is stored and the row is redrawn, and enabling also redraws from the last
 * stored step.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Common.Login
{
    public class RegistrationStepsView : MonoBehaviour
    {
        [SerializeField]
        private RegistrationStep[] _steps;
        [SerializeField]
        private Image[] _progressLines;
        [SerializeField]
        private LoginPageGroupSequence _pageSequence;

        private int _currentStep;

        [SerializeField]
        private Color _progressColor = Color.white;
        [SerializeField]
        private Color _pendingColor = Color.white;

        private void Awake()
        {
            _pageSequence.StepDidActivate += HandleStepChange;
        }

        private void OnEnable()
        {
            UpdateState();
        }

        private void OnDestroy()
        {
            _pageSequence.StepDidActivate -= HandleStepChange;
        }

        private void HandleStepChange(int step)
        {
            _currentStep = step;
            UpdateState();
        }

        private void UpdateState()
        {
            for (int i = 0; i < _steps.Length; i++)
            {
                var step = _steps[i];

                // Markers before the current step are completed, the current one is highlighted
                // and later ones are pending; for example, at step 2 markers 0 and 1 are
                // completed.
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
                var image = _progressLines[i];

                image.color = i <= _currentStep - 1 ? _progressColor : _pendingColor;
            }
        }
    }
}
