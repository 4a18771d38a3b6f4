/*
 * Draws one numbered marker of a registration progress indicator in one of three looks: pending,
 * current or completed. Each public setter applies a serialized StepSettings, which swaps the
 * circle sprite at native size, shows or hides the number and recolours it.
 */
using Temple;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace Common.Login
{
    public class RegistrationStep : MonoBehaviour
    {
        [SerializeField]
        private Image _circleImage;
        [SerializeField]
        private TMP_Text _numberText;

        [SerializeField]
        private StepSettings _pendingStep;
        [SerializeField]
        private StepSettings _currentStep;
        [SerializeField]
        private StepSettings _completedStep;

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

        private void ApplyStep(StepSettings step)
        {
            _circleImage.SetNativeSprite(step.CircleSprite);
            _numberText.gameObject.SetActive(step.ShowText);
            _numberText.color = step.TextColor;
        }

        /// <summary>
        /// Serializable so each look can be set in the Inspector; the defaults give visible white
        /// text.
        /// </summary>
        [System.Serializable]
        public class StepSettings
        {
            public Sprite CircleSprite;
            public Color TextColor = Color.white;
            public bool ShowText = true;
        }
    }
}
