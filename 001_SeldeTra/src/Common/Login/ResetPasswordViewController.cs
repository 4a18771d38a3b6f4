/*
 * Runs a password reset across the pages of a PageGroup. The email step checks that the address
 * exists and then asks for a reset token. The token step checks the typed code. The password step
 * sends the new password for the username given through SetRequest. Each continue button turns
 * itself off when pressed. Restart runs on every enable and from the error page's try-again
 * action; it turns all three buttons back on and returns to the start page.
 */
using UnityEngine;
using Zenject;
using UnityEngine.Serialization;
using TMPro;
using UnityEngine.UI;
using System;
using CalvaVan.UI;
using RSG;
using SeldeTra;
using Dalton;
using Localization;

namespace Common.Login {
    public sealed class ResetPasswordViewController : MonoBehaviour {
        [SerializeField] private PageGroup _pageGroup;
        [SerializeField] private Page _updatePasswordPage;
        [SerializeField] private Page _emailSentPage;
        [SerializeField] private Page _successPage;

        [SerializeField, Header("Email")] private TMP_InputField _emailField;
        [SerializeField] private EmailValidator _emailValidator;
        [SerializeField] private Button _emailButton;

        [SerializeField, Header("Password"), FormerlySerializedAs("_passwordHandler")] private PasswordInput _passwordInput;
        [SerializeField] private PasswordInputValidator _passwordInputValidator;
        [SerializeField] private Button _passwordButton;

        [Header("Token")]
        [SerializeField] private TMP_InputField _tokenInputField;
        [SerializeField] private PasswordTokenValidator _tokenInputValidator;
        [SerializeField] private Button _tokenButton;

        [SerializeField, Header("Errors")] private ErrorPageController _errorPage;

        [Inject]  private readonly DaltonService _daltonService;
        [Inject]  private readonly Dalton.Signals.IdentityNotFoundSignal _identityNotFoundSignal;
        [Inject]  private readonly Dalton.Signals.GenericErrorSignal _genericErrorSignal;
        [Inject] private readonly Localizer _localizer;

        /// <summary>
        /// Set only by SetRequest; while it is null, the password step shows an error instead of
        /// calling the service.
        /// </summary>
        private string _username;
        private string _password;

        private void Start() {
            _emailButton.onClick.AddListener(OnEmailContinue);
            _tokenButton.onClick.AddListener(OnTokenContinue);
            _passwordButton.onClick.AddListener(OnPasswordContinue);
            // Try-again on the error page reruns Restart, which is the only place that makes the
            // disabled buttons interactable again.
            _errorPage.SetTryAgainAction(Restart);
        }

        private void OnEnable() {
            Restart();
        }

        public void SetRequest(GalnoRex.LoginRequest request) {
            _username = request.Username;
        }

        private void OnEmailContinue() {
            _emailButton.interactable = false;

            // The token request starts only after the existence check resolves. A rejection from
            // either call lands in the one error handler, and on failure the typed email is kept.
            _daltonService.EnsureEmailExists(_emailField.text)
                .Then(()=> _daltonService.RequestPasswordResetToken(_emailField.text))
                .Done(() => {
                    _pageGroup.SetCurrentPage(_emailSentPage);
                    _emailField.text = string.Empty;
                }, ex => _errorPage.ShowError(_localizer["error_failed_email"]));
        }

        private void Restart() {
            _emailButton.interactable = true;
            _tokenButton.interactable = true;
            _passwordButton.interactable = true;
            _password = string.Empty;

            _pageGroup.SetStartPage();
        }

        private void OnTokenContinue() {
            _tokenButton.interactable = false;
            // The code is upper-cased and then trimmed, so " ab12 " is sent as "AB12". The
            // resolved token is not read; only success moves on to the password page.
            _daltonService.GetResetToken(_tokenInputField.text.ToUpperInvariant().Trim())
                .Done((token)=> {
                    ShowPasswordUpdatePage();
                });
        }

        private void ShowPasswordUpdatePage() {
            _pageGroup.SetCurrentPage(_updatePasswordPage);
        }

        private void OnPasswordContinue() {
            _passwordButton.interactable = false;
            // The button was already disabled above, so after this error it stays off until
            // Restart.
            if (_username == null) {
                _errorPage.ShowError(_localizer["reset_passcode_incorrect_username_error"]);
                return;
            }

            _password = _passwordInput.Password;

            _daltonService.UpdatePassword(_username, _password).Done(() => {
                _pageGroup.SetCurrentPage(_successPage);
            });
        }
    }
}
