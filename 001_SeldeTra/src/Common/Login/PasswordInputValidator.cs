/*
 * Keeps the inherited IsValid flag in line with the sibling PasswordInput's four-digit check.
 */
using System;
using UnityEngine;

namespace Common.Login
{
    [RequireComponent(typeof(PasswordInput))]
    public class PasswordInputValidator : BaseValidator
    {
        private PasswordInput _passwordInput;
        public Func<string> ValueOnEnable = () => string.Empty;

        private void Awake()
        {
            _passwordInput = GetComponent<PasswordInput>();
        }

        private void OnEnable()
        {
            // The PIN is reloaded from ValueOnEnable, which raises onValueChanged before this
            // listener is added, so validity is computed directly on the next line.
            _passwordInput.Password = ValueOnEnable();
            HandlePasswordChanged();
            _passwordInput.onValueChanged.AddListener(HandlePasswordChanged);
        }

        private void OnDisable()
        {
            _passwordInput.onValueChanged.RemoveListener(HandlePasswordChanged);
        }

        private void HandlePasswordChanged()
        {
            IsValid = _passwordInput.IsValidPassword;
        }
    }
}
