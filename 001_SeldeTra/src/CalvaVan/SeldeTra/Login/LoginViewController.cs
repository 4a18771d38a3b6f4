/*
 * Drives the login flow: username and PIN edits fill one LoginRequest, the username button follows
 * username validation and the login button follows PIN validity, and login submits the request
 * through LoginController. Restart rewinds the page sequence to its first step on enable and on
 * Try Again. Errors from InvalidCredentialsSignal, or having no internet connection, put a message
 * on the error page.
 */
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
    public class LoginViewController : MonoBehaviour
    {
        [SerializeField] PageGroup _pageGroup = null;
        [SerializeField] private LoginPageGroupSequence _pageGroupSequence = null;
        [SerializeField] private ResetPasswordViewController _resetController = null;

        [Header("Username")]
        [SerializeField] private TMP_InputField _usernameField = null;
        [SerializeField] private Button _usernameButton = null;

        [Header("Password")]
        [SerializeField] private PasswordInputHandler _passwordHandler = null;
        [SerializeField] private Button _passwordButton = null;

        [Header("Errors")]
        [SerializeField, FormerlySerializedAs("_invalidCredentialsPage")] Page _errorPage = null;
        [SerializeField] private TMP_Text _errorMessageText = null;
        [SerializeField] private Button _errorTryAgainButton = null;

        LoginController _loginController;
        LoginRequest _loginRequest;

        InvalidCredentialsSignal _invalidCredentialsSignal;

        [Inject]
        void Construct(LoginController loginController, InvalidCredentialsSignal invalidCredentialsSignal)
        {
            _loginController = loginController;
            // One request object lives for the component's lifetime; edits overwrite its fields
            // rather than building a new one.
            _loginRequest = new LoginRequest();
            _invalidCredentialsSignal = invalidCredentialsSignal;
        }

        void Start()
        {
            _usernameField.onValueChanged.AddListener(OnEndEditUserName);
            // Runs once at start so the button reflects the initial, possibly empty, username
            // before any edit.
            CheckUsername();
            
            _passwordHandler.onValueChanged.AddListener(OnEditPassword);
            _passwordButton.onClick.AddListener(OnLogin);
            CheckPassword();

            _errorTryAgainButton.onClick.AddListener(Restart);

            // Paired with the unsubscribe in OnDestroy so the signal does not call a destroyed
            // view.
            _invalidCredentialsSignal.Event += HandleError;
        }

        void OnEnable()
        {
            Restart();
        }

        void OnDestroy()
        {
            _invalidCredentialsSignal.Event -= HandleError;
        }
        
        void Restart()
        {
            _pageGroupSequence.Restart();
            // Re-enables login, which OnLogin disabled when it sent a request.
            _passwordButton.interactable = true;
        }

        void HandleError(string message)
        {
            _errorMessageText.text = message;
            _pageGroup.SetCurrentPage(_errorPage);
        }

        /// <summary>
        /// Wired to onValueChanged, so it runs on every keystroke; it also passes the request to
        /// the reset-password controller so that flow has the entered username.
        /// </summary>
        void OnEndEditUserName(string username)
        {
            _loginRequest.Username = username;
            _resetController.SetRequest(_loginRequest);
            CheckUsername();
        }

        void CheckUsername()
        {
            _usernameButton.interactable = _loginController.IsValidUserName(_loginRequest.Username);
        }
        
        void OnEditPassword()
        {
            _loginRequest.Pin = _passwordHandler.Password;
            CheckPassword();
        }

        void CheckPassword()
        {
            _passwordButton.interactable = _passwordHandler.IsValidPassword;
        }

        void OnLogin()
        {
            if (ApplicationExt.IsConnectedToTheInternet())
            {
                // Disabled to block repeat submissions; Restart turns it back on.
                _passwordButton.interactable = false;
                _loginController.ExecuteLoginRequest(_loginRequest);
            }
            else
            {
                HandleError("Please connect to the internet");
            }
        }
    }
}
