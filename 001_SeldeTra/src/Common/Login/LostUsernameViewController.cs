/*
 * Handles the lost-username form through the injected service. The typed email is first checked to
 * exist and is then used to request the usernames linked to it. The two calls are chained as
 * promises, so the username request is sent only after the existence check succeeds. Success shows
 * the email-sent page, and a rejection from either call shows the failed-email error. Enabling the
 * component, or pressing try again on the error page, returns the page group to its start page.
 */
using CalvaVan.UI;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Zenject;
using Melvevia;
using Melvevia.Signals;
using Localization;

namespace Common.Login
{
    public sealed class LostUsernameViewController : MonoBehaviour
    {
        [SerializeField]
        private PageGroup _pageGroup;
        [SerializeField]
        private Page _emailSentPage;

        [SerializeField]
        [Header("Email")]
        private TMP_InputField _emailField;
        [SerializeField]
        private Button _emailButton;

        [SerializeField]
        [Header("Errors")]
        private ErrorPageController _errorPage;
        
        [Inject]
        private MelveviaService _melveviaService;
        [Inject]
        private GenericErrorSignal _genericErrorSignal;
        [Inject]
        private Localizer _localizer;

        private void Start()
        {
            _emailButton.onClick.AddListener(OnEmailContinue);
            _errorPage.SetTryAgainAction(Restart);
        }

        private void OnEnable()
        {
            Restart();
        }

        private void OnEmailContinue()
        {
            _emailButton.interactable = false;
            _melveviaService.EnsureEmailExists(_emailField.text)
            .Then(() =>
            {
                return _melveviaService.RequestUsernames(_emailField.text);
            })
            .Done(() =>
            {
                _pageGroup.SetCurrentPage(_emailSentPage);
            }, ex =>
            {
                _errorPage.ShowError(_localizer["error_failed_email"]);
            });
        }

        private void Restart()
        {
            _pageGroup.SetStartPage();
        }
    }
}
