/*
 * Base class for validators that watch the sibling TextMeshPro input field and set IsValid from a
 * subclass's CheckValidity on every text change.
 */
using System;
using TMPro;
using UnityEngine;

namespace Common.Login
{
    [RequireComponent(typeof(TMP_InputField))]
    public abstract class TMP_InputFieldValidator : BaseValidator
    {
        protected TMP_InputField InputField;
        public Func<string> ValueOnEnable = () => string.Empty;

        private void Awake()
        {
            InputField = GetComponent<TMP_InputField>();
        }

        protected virtual void OnEnable()
        {
            // The text is reloaded from ValueOnEnable and checked once directly, because the
            // listener is added only afterwards. The listener is removed on disable, so repeated
            // enable and disable cycles do not stack listeners.
            InputField.text = ValueOnEnable();
            HandleOnValueChanged(InputField.text);
            InputField.onValueChanged.AddListener(HandleOnValueChanged);
        }

        protected virtual void OnDisable()
        {
            InputField.onValueChanged.RemoveListener(HandleOnValueChanged);
        }

        protected abstract bool CheckValidity(string input);

        private void HandleOnValueChanged(string input)
        {
            IsValid = CheckValidity(input);
        }
    }
}
