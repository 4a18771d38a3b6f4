/*
 * Runs the reset-password flow as a PageGroup: an email step asks DaltonService for a reset token,
 * a token step checks the code the user received, and a password step sends the new PIN for the
 * username supplied earlier through SetRequest. Each step's button is enabled only while its input
 * is valid and is disabled while its request runs; the Done callbacks move to the next page.
 * Errors from the generic and identity-not-found signals land on the error page, and Restart
 * clears the stored password, rechecks every button and returns to the start page.
 */
using System;
using System.Text.RegularExpressions;
using Dalton;
using Dalton.Signals;
using GalnoRex;
using CalvaVan.UI;
using TMPro;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;
using Zenject;

namespace CalvaVan.SeldeTra.Login
{
	public sealed class ResetPasswordViewController : MonoBehaviour
    {
        [SerializeField] PageGroup _pageGroup = null;
        [SerializeField] Page _updatePasswordPage = null;
        [SerializeField] private  Page _emailSentPage = null;
        [SerializeField] private Page _successPage = null;

        [Header("Email")]
        [SerializeField] private TMP_InputField _emailField = null;
        [SerializeField] private Button _emailButton = null;
        
        [Header("Password")]
        [SerializeField] PasswordInputHandler _passwordHandler = null;
        [SerializeField] private Button _passwordButton = null;

        [Header("Token")]
        [SerializeField, FormerlySerializedAs("_pinInputField")] private TMP_InputField _tokenInputField = null;
        [FormerlySerializedAs("_pinButton")] [SerializeField] private Button _tokenButton = null;

        [Header("Errors")]
        [SerializeField] private Page _errorPage = null;
        [SerializeField] private TMP_Text _errorMessageText = null;
        [SerializeField] private Button _errorTryAgainButton = null;

        LoginController _loginController;
        DaltonService _daltonService;

        IdentityNotFoundSignal _identityNotFoundSignal;
        GenericErrorSignal _genericErrorSignal;

        /// <summary>
        /// Set by SetRequest from the login screen's request; null until then, which
        /// OnPasswordContinue reports as an error.
        /// </summary>
        string _username;
        string _password;
        
        [Inject]
        void Construct(LoginController loginController, DaltonService daltonService, GenericErrorSignal genericErrorSignal, IdentityNotFoundSignal identityNotFoundSignal)
        {
            _loginController = loginController;
            _daltonService = daltonService;
            _genericErrorSignal = genericErrorSignal;
            _identityNotFoundSignal = identityNotFoundSignal;
        }

        void Start()
        {
            _emailField.onValueChanged.AddListener(OnEndEditEmail);
            _emailButton.onClick.AddListener(OnEmailContinue);
            CheckEmail();

            _tokenInputField.onValueChanged.AddListener(OnEndEditToken);
            _tokenButton.onClick.AddListener(OnPinContinue);
            CheckToken();

            _passwordButton.onClick.AddListener(OnPasswordContinue);
            _passwordHandler.onValueChanged.AddListener(OnEditPassword);
            CheckPassword();

            _errorTryAgainButton.onClick.AddListener(Restart);

            _genericErrorSignal.Event += HandleError;
            _identityNotFoundSignal.Event += HandleError;
        }

        void OnEnable()
        {
            Restart();
        }

        void OnDestroy()
        {
            _identityNotFoundSignal.Event -= HandleError;
            _genericErrorSignal.Event -= HandleError;
        }

        public void SetRequest(LoginRequest request)
        {
            // Only the username is copied; LoginViewController calls this on each username change,
            // so it tracks the latest value.
            _username = request.Username;
        }
        
        void OnEmailContinue()
        {
            _emailButton.interactable = false;

            _daltonService.RequestPasswordResetToken(_emailField.text).Done(
                () =>
                {
                    _pageGroup.SetCurrentPage(_emailSentPage);

                    // Clears the address once the email-sent page is shown, so a later visit to
                    // the email step starts empty.
                    _emailField.text = string.Empty;
                }
            );
        }

        void Restart()
        {
            _password = string.Empty;
            CheckEmail();
            CheckToken();
            CheckPassword();
            // Rechecks run before the page change so buttons left disabled by an earlier request
            // are re-enabled if their input is still valid.
            _pageGroup.SetStartPage();
        }

        void OnEndEditToken(string pin)
        {
            CheckToken();
        }
        
        void CheckToken()
        {
            // Normalizes the field in place before validating: " AbC1234 " becomes "abc1234",
            // which passes.
            _tokenInputField.text = _tokenInputField.text.ToLowerInvariant().Trim();
            _tokenButton.interactable = IsValidToken(_tokenInputField.text);
        }

        bool IsValidToken(string text)
        {
            // Accepts exactly seven word characters (letters, digits or underscore) and nothing
            // around them; "abc123" and "abc12345" fail.
            return Regex.IsMatch(text, "^(\\w{7})$");
        }
        
        void OnPinContinue()
        {
            // Disabled during the lookup; Restart re-enables it through CheckToken.
            _tokenButton.interactable = false;
            // The service receives the code in upper case, so "abc1234" is sent as "ABC1234".
            _daltonService.GetResetToken(_tokenInputField.text.ToUpperInvariant()).Done(token =>
            {
                ShowPasswordUpdatePage();
            });
        }
        
        void ShowPasswordUpdatePage()
        {
            _pageGroup.SetCurrentPage(_updatePasswordPage);
        }
        
        void OnEndEditEmail(string value)
        {
            CheckEmail();
        }

        void CheckEmail()
        {
            _emailButton.interactable = _loginController.IsValidEmail(_emailField.text);
        }
        
        void OnEditPassword()
        {
            CheckPassword();
        }

        void CheckPassword()
        {
            _passwordButton.interactable = _passwordHandler.IsValidPassword;
        }
        
        void OnPasswordContinue()
        {
            // Without a username there is nothing to update, so the error page is shown and
            // nothing is sent.
            if (_username == null)
            {
                HandleError("Could not find username");
                return;
            }

            _password = _passwordHandler.Password;
            // Stays disabled after success; Restart recomputes it.
            _passwordButton.interactable = false;
            _daltonService.UpdatePassword(_username, _password).Done(() =>
                _pageGroup.SetCurrentPage(_successPage));
        }

        void HandleError(string message)
        {
            _errorMessageText.text = message;
            _pageGroup.SetCurrentPage(_errorPage);
        }
    }
}
