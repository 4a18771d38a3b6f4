/*
 * Drives the login form by collecting a username and a numeric PIN into one LoginRequest and
 * submitting it when the login button is pressed. The username is stored when editing ends, and
 * the PIN is stored on every keypad change. The validators get getters so that, when enabled, they
 * reload their inputs from the stored request. Pressing login disables the button and shows a wait
 * page. After a reachability check, it either hands the request to the login controller or shows a
 * no-internet error whose try-again action restarts the form.
 */
using Common.Download;
using Melvevia.Signals;
using Localization;
using GalnoRex;
using CalvaVan.UI;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Zenject;
using UnityEngine.Serialization;

namespace Common.Login
{
    public class LoginViewController : MonoBehaviour
    {
        [SerializeField]
        private PageGroup _pageGroup;
        [SerializeField]
        private LoginPageGroupSequence _pageGroupSequence;
        [SerializeField]
        private Page _waitPage;
        [SerializeField]
        private ResetPasswordViewController _resetController;

        [SerializeField]
        [Header("Username")]
        private TMP_InputField _usernameField;
        [SerializeField]
        private UsernameValidator _usernameValidator;

        [FormerlySerializedAs("_passwordHandler")]
        [SerializeField]
        [Header("Password")]
        private PasswordInput _passwordInput;
        [SerializeField]
        private PasswordInputValidator _passwordValidator;

        [FormerlySerializedAs("_passwordButton")]
        [SerializeField]
        private Button _loginButton;

        [Header("Errors")]
        [SerializeField]
        private ErrorPageController _errorPage;

        [Inject]
        private readonly IInternetReachabilityChecker _internetReachability;
        [Inject]
        private readonly LoginController _loginController;
        [Inject]
        private readonly InvalidCredentialsSignal _invalidCredentialsSignal;
        [Inject]
        private readonly Localizer _localizer;

        /// <summary>
        /// Replaced rather than cleared on each restart, so any getter or controller that reads it
        /// must go through this field or receive the new instance.
        /// </summary>
        private LoginRequest _loginRequest = new LoginRequest();

        private void Start()
        {
            _usernameField.onEndEdit.AddListener(OnEditUserName);
            _usernameValidator.ValueOnEnable = () => _loginRequest.Username;
            _passwordInput.onValueChanged.AddListener(OnEditPassword);
            _passwordValidator.ValueOnEnable = () => _loginRequest.Pin;
            _loginButton.onClick.AddListener(OnLogin);
            _errorPage.SetTryAgainAction(Restart);
        }
          
        private void OnEnable()
        {
            Restart();
        }

        private void Restart()
        {
            // A fresh request drops the username and PIN from any earlier attempt before the
            // sequence returns to its first step.
            _loginRequest = new LoginRequest();
            _pageGroupSequence.Restart();
        }

        private void OnEditUserName(string username)
        {
            _loginRequest.Username = username;
            // Passed again after each username edit, so the reset-password controller holds the
            // current request instance rather than one created before a restart.
            _resetController.SetRequest(_loginRequest);
        }

        private void OnEditPassword()
        {
            _loginRequest.Pin = _passwordInput.Password;
        }

        private void OnLogin()
        {
            _loginButton.interactable = false;
            _pageGroup.SetCurrentPage(_waitPage);
            _internetReachability.CheckReachability().Done(connected =>
            {
                if (connected)
                {
                    _loginController.ExecuteLoginRequest(_loginRequest);
                }
                else
                {
                    _errorPage.ShowError(_localizer["error_no_internet"]);
                }
            });
        }
    }
}
