/*
 * Runs the lost-username page group: the email continue button stays enabled only while
 * LoginController accepts the text as an email, and continuing asks DaltonService to send the
 * usernames, moving to the email-sent page once the returned promise is done. Errors raised on
 * GenericErrorSignal show their message on the error page, and Try Again or re-enabling returns to
 * the start page.
 */
using Dalton;
using Dalton.Signals;
using GalnoRex;
using CalvaVan.UI;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace CalvaVan.SeldeTra.Login
{
	public sealed class LostUsernameViewController : MonoBehaviour
    {
        [SerializeField] PageGroup _pageGroup = null;
        [SerializeField] private  Page _emailSentPage = null;

        [Header("Email")]
        [SerializeField] private TMP_InputField _emailField = null;
        [SerializeField] private Button _emailButton = null;

        [Header("Errors")]
        [SerializeField] private Page _errorPage = null;
        [SerializeField] private TMP_Text _errorMessageText = null;
        [SerializeField] private Button _errorTryAgainButton = null;

        LoginController _loginController;
        DaltonService _daltonService;

        GenericErrorSignal _genericErrorSignal;
        
        [Inject]
        void Construct(LoginController loginController, DaltonService daltonService, GenericErrorSignal genericErrorSignal,
            IdentityNotFoundSignal identityNotFoundSignal)
        {
            _loginController = loginController;
            _daltonService = daltonService;
            _genericErrorSignal = genericErrorSignal;
        }

        void Start()
        {
            _emailField.onValueChanged.AddListener(OnEndEditEmail);
            _emailButton.onClick.AddListener(OnEmailContinue);
            CheckEmail();
            
            _errorTryAgainButton.onClick.AddListener(Restart);

            // Matched by the unsubscribe in OnDestroy, keeping the signal from calling a destroyed
            // view.
            _genericErrorSignal.Event += HandleError;
        }

        void OnEnable()
        {
            Restart();
        }

        void OnDestroy()
        {
            _genericErrorSignal.Event -= HandleError;
        }
        
        void OnEmailContinue()
        {
            // Stays disabled until Restart re-runs CheckEmail, so one email cannot be submitted
            // twice in a row.
            _emailButton.interactable = false;
            _daltonService.RequestUsernames(_emailField.text).Done(() => 
                _pageGroup.SetCurrentPage(_emailSentPage));
        }

        void Restart()
        {
            // Recomputes the button state first because OnEmailContinue left it disabled.
            CheckEmail();
            _pageGroup.SetStartPage();
        }
        
        /// <summary>
        /// Wired to onValueChanged, so it runs on every edit, not only at the end of editing.
        /// </summary>
        void OnEndEditEmail(string value)
        {
            CheckEmail();
        }

        void CheckEmail()
        {
            _emailButton.interactable = _loginController.IsValidEmail(_emailField.text);
        }

        void HandleError(string message)
        {
            _errorMessageText.text = message;
            _pageGroup.SetCurrentPage(_errorPage);
        }
    }
}
