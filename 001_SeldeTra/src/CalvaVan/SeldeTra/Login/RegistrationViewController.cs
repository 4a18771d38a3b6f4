/*
 * Runs the registration flow over a LoginPageGroupSequence: username, email and PIN pages each
 * gate their continue button on validation, and their values collect into one RegistrationRequest.
 * After the PIN step the confirm page shows the email, username and PIN digits, and Confirm sends
 * the request through LoginController if the device is online. Identity-in-use and
 * validation-failure signals, or having no connection, put a message on the error page; Try Again
 * and re-enabling rewind the sequence to its first page. Every privacy button opens the configured
 * privacy URL through the browser controller.
 */
using System.Linq;
using Dalton.Signals;
using SeldeTra.Browser;
using CalvaVan.Common;
using CalvaVan.UI;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Serialization;
using Zenject;

namespace CalvaVan.SeldeTra.Login
{
    public class RegistrationViewController : MonoBehaviour
    {
        [SerializeField] PageGroup _pageGroup = null;
        [SerializeField] private LoginPageGroupSequence _pageGroupSequence = null;
        
        [SerializeField] Button[] _privacyButtons = null;

        [Header("Username")]
        [SerializeField] TMP_InputField _usernameField = null;
        [SerializeField] Toggle _checkbox = null;
        [SerializeField] Button _usernameButton = null;
        
        [Header("Email")]
        [SerializeField] TMP_InputField _emailField = null;
        [SerializeField] Button _emailButton = null;
        
        [Header("Password")]
        [SerializeField] PasswordInputHandler _passwordHandler = null;
        [SerializeField] Button _passwordButton = null;

        [Header("Confirm")]
        [SerializeField] private TextMeshProUGUI _email = null;
        [SerializeField] private TextMeshProUGUI _username = null;
        [SerializeField] private PasswordDigitHolder _passwordDigitHolder = null;
        [SerializeField] private Button _confirmButton = null;

        [Header("Errors")]
        [SerializeField, FormerlySerializedAs("_identityInUsePage")] private Page _errorPage = null;
        [SerializeField] private TMP_Text _errorMessageText = null;
        [SerializeField] private Button _errorTryAgainButton = null;
            
        LoginController _loginController;
        /// <summary>
        /// Created with the component and never replaced, so values typed earlier survive a
        /// Restart.
        /// </summary>
        readonly RegistrationRequest _registrationRequest = new RegistrationRequest();
        IdentityAlreadyInUseSignal _identityInUseSignal;
        IdentityValidationFailedSignal _identityValidationFailedSignal;
        
        string _privacyUrl;

        BrowserController _browserController;

        [Inject]
        void Construct(LoginController loginController, IdentityAlreadyInUseSignal identityInUseSignal,
            IdentityValidationFailedSignal identityValidationFailedSignal, AppSettings appSettings,
            BrowserController browserController)
        {
            _loginController = loginController;
            _identityInUseSignal = identityInUseSignal;
            _identityValidationFailedSignal = identityValidationFailedSignal;

            _browserController = browserController;
            // Stored once at injection; the handler later opens this stored string.
            _privacyUrl = appSettings.PrivacyUrl;
        }
        
        void Start()
        {
            _usernameField.onValueChanged.AddListener(OnEndEditUserName);
            CheckUsername();
            
            _emailField.onValueChanged.AddListener(OnEndEditEmail);
            CheckEmail();
            
            _passwordButton.onClick.AddListener(OnPasswordContinue);
            _passwordHandler.onValueChanged.AddListener(OnEditPassword);
            CheckPassword();

            _confirmButton.onClick.AddListener(ConfirmRegistration);

            _errorTryAgainButton.onClick.AddListener(Restart);

            // Every privacy button gets the same handler, so any of them opens the one URL.
            foreach (var privacyButton in _privacyButtons)
            {
                privacyButton.onClick.AddListener(ShowPrivacy);
            }

            _identityInUseSignal.Event += HandleError;
            // Both error signals share HandleError; OnDestroy removes both.
            _identityValidationFailedSignal.Event += HandleError;
        }

        void OnEnable()
        {
            Restart();
        }

        void OnDestroy()
        {
            _identityInUseSignal.Event -= HandleError;
            _identityValidationFailedSignal.Event -= HandleError;
        }

        void Restart()
        {
            _pageGroupSequence.Restart();
            // Re-enables Confirm, which ConfirmRegistration disabled to stop a second submit.
            _confirmButton.interactable = true;
        }

        void HandleError(string message)
        {
            _errorMessageText.text = message;
            _pageGroup.SetCurrentPage(_errorPage);
        }

        void OnEndEditUserName(string value)
        {
            // Stored as typed; the username button follows IsValidUserName on each change.
            _registrationRequest.Username = value;
            CheckUsername();
        }

        void CheckUsername()
        {
            _usernameButton.interactable = _loginController.IsValidUserName(_registrationRequest.Username);
        }
        
        /// <summary>
        /// Runs on every edit, storing the raw text and re-validating, so the email button follows
        /// the current value.
        /// </summary>
        void OnEndEditEmail(string value)
        {
            _registrationRequest.Email = value;
            CheckEmail();
        }

        void CheckEmail()
        {
            _emailButton.interactable = _loginController.IsValidEmail(_registrationRequest.Email);
        }
        
        /// <summary>
        /// Only re-validates; the PIN is copied into the request when Continue is pressed, not on
        /// each digit.
        /// </summary>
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
            // The confirm screen reads Pin from the request, so it is stored before
            // ShowConfirmScreen runs.
            _registrationRequest.Pin = _passwordHandler.Password;
            ShowConfirmScreen();
        }

        void ShowConfirmScreen()
        {
            _email.text = _registrationRequest.Email;
            _username.text = _registrationRequest.Username;

            var pin = _registrationRequest.Pin;
            // Turns each PIN character into its digit value: "4721" becomes 4, 7, 2, 1, and digit
            // i goes to slot i of the holder.
            var digits = pin.Select(c => c - '0').ToArray();
            
            for (int i = 0; i < _registrationRequest.Pin.Length; i++)
            {
                _passwordDigitHolder.SetDigit(i, digits[i]);
            }
        }

        void ConfirmRegistration()
        {
            // Checked before anything is sent; offline, the request is kept and only the error
            // page is shown.
            if (ApplicationExt.IsConnectedToTheInternet())
            {
                _confirmButton.interactable = false;
                _loginController.ExecuteRegisterRequest(_registrationRequest);    
            }
            else
            {
                HandleError("Please connect to the internet");
            }
        }

        void ShowPrivacy()
        {
            _browserController.Open(_privacyUrl);
        }
    }
}
