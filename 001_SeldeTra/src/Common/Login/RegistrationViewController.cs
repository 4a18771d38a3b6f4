/*
 * Runs the registration wizard, gathering a username, an email and a PIN into one
 * RegistrationRequest across the pages of a LoginPageGroupSequence. It then shows these values for
 * confirmation and submits the registration. Field listeners write every edit into the request,
 * and the validators get getters so they reload their inputs from it when enabled. Claiming the
 * username and confirming both pass a reachability check, disable their button and call the login
 * controller. A missing connection shows a no-internet error whose try-again action restarts the
 * wizard, and the privacy buttons open the current country's privacy page.
 */
using System;
using Common.Browser;
using Common.Download;
using Melvevia;
using Melvevia.Signals;
using Localization;
using GalnoRex;
using CalvaVan.UI;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Serialization;
using Zenject;

namespace Common.Login
{
    public class RegistrationViewController : MonoBehaviour
    {
        [SerializeField]
        private PageGroup _pageGroup;
        [SerializeField]
        private LoginPageGroupSequence _pageGroupSequence;
        [SerializeField]
        private Page _waitPage;
        [SerializeField]
        private Button[] _privacyButtons;

        [SerializeField]
        [Header("Username")]
        private TMP_InputField _usernameField;
        [SerializeField]
        private UsernameValidator _usernameValidator;
        [SerializeField]
        private Button _usernameButton;

        [SerializeField]
        [Header("Email")]
        private TMP_InputField _emailField;
        [SerializeField]
        private ParentEmailValidator _emailValidator;

        [FormerlySerializedAs("_passwordHandler")]
        [SerializeField]
        [Header("Password")]
        private PasswordInput _passwordInput;
        [SerializeField]
        private PasswordInputValidator _passwordInputValidator;
        [SerializeField]
        private Button _passwordButton;

        [SerializeField]
        [Header("Confirm")]
        private TextMeshProUGUI _email;
        [SerializeField]
        private TextMeshProUGUI _username;
        [SerializeField]
        private PasswordDigitHolder _passwordDigitHolder;
        [SerializeField]
        private Button _confirmButton;

        [SerializeField]
        [Header("Errors")]
        private ErrorPageController _errorPage;

        [Inject]
        private readonly IInternetReachabilityChecker _internetReachability;
        [Inject]
        private readonly LoginController _loginController;
        [Inject]
        private readonly IdentityAlreadyInUseSignal _identityInUseSignal;
        [Inject]
        private readonly IdentityValidationFailedSignal _identityValidationFailedSignal;
        [Inject]
        private readonly BrowserController _browserController;
        [Inject]
        private readonly Localizer _localizer;
        [Inject]
        private readonly CountryHelper _countryHelper;

        /// <summary>
        /// Replaced on each restart, so the validators' getters and the confirm screen read only
        /// values from the current attempt.
        /// </summary>
        private RegistrationRequest _registrationRequest = new RegistrationRequest();

        private void Start()
        {
            // Both text fields store on every change, not when editing ends, so the request
            // matches the field at the moment a button is pressed.
            _usernameField.onValueChanged.AddListener(OnEndEditUserName);
            _usernameValidator.ValueOnEnable = () => _registrationRequest.Username;
            _usernameButton.onClick.AddListener(ClaimUsername);
            _emailField.onValueChanged.AddListener(OnEndEditEmail);
            _emailValidator.ValueOnEnable = () => _registrationRequest.Email;
            _passwordInput.onValueChanged.AddListener(OnEditPassword);
            _passwordInputValidator.ValueOnEnable = () => _registrationRequest.Password;
            _passwordButton.onClick.AddListener(ShowConfirmScreen);
            _confirmButton.onClick.AddListener(ConfirmRegistration);
            _errorPage.SetTryAgainAction(Restart);

            // Every privacy button shares one handler, which looks up the privacy link again on
            // each click.
            foreach (var button in _privacyButtons)
            {
                button.onClick.AddListener(ShowPrivacy);
            }
        }

        private void OnEnable()
        {
            Restart();
        }

        private void Restart()
        {
            // Re-enabled here since a claim or a confirm disables them.
            _usernameButton.interactable = true;
            _confirmButton.interactable = true;
            _registrationRequest = new RegistrationRequest();
            _pageGroupSequence.Restart();
        }

        private void OnEndEditUserName(string value)
        {
            _registrationRequest.Username = value;
        }

        private void ClaimUsername()
        {
            WrapInInternetConnectionCheck(() =>
            {
                // The button is disabled only once the connection check passes, so a press while
                // offline leaves it usable.
                _usernameButton.interactable = false;
                _loginController.ClaimUserName(_registrationRequest)
                .Done(() =>
                {
                    // The wizard moves to its next page only when the claim resolves.
                    _pageGroupSequence.Next();
                });
            });
        }

        private void OnEndEditEmail(string value)
        {
            _registrationRequest.Email = value;
        }

        private void OnEditPassword()
        {
            _registrationRequest.Password = _passwordInput.Password;
        }

        private void ShowConfirmScreen()
        {
            // Copies the stored values onto the confirmation labels, and the PIN string is
            // rendered digit by digit through the holder.
            _email.text = _registrationRequest.Email;
            _username.text = _registrationRequest.Username;
            _passwordDigitHolder.SetPassword(_registrationRequest.Password);
        }

        private void ConfirmRegistration()
        {
            WrapInInternetConnectionCheck(() =>
            {
                // The button is disabled and the request is handed to the login controller before
                // the wait page appears; the outcome is not awaited here.
                _confirmButton.interactable = false;
                _loginController.FinishRegisterRequest(_registrationRequest);
                _pageGroup.SetCurrentPage(_waitPage);

            });
        }

        /// <summary>
        /// Runs the action only when the reachability check reports a connection; otherwise the
        /// shared error page shows the localized no-internet message.
        /// </summary>
        private void WrapInInternetConnectionCheck(Action connectedAction)
        {
            _internetReachability.CheckReachability().Done(connected =>
            {
                if (connected)
                {
                    connectedAction();
                }
                else
                {
                    _errorPage.ShowError(_localizer["error_no_internet"]);
                }
            });
        }

        private void ShowPrivacy()
        {
            // The privacy link comes from the current country's settings, resolved asynchronously
            // on each click, and the browser controller opens it with a cached fallback.
            _countryHelper.GetCurrentCountrySettings().Done(settings =>
            {
                _browserController.OpenWithCachedFallback(settings.PrivacyUrl);
            });
        }
    }
}
