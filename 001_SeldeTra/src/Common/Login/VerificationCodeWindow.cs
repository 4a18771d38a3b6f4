/*
 * Runs a verification code window. The start page takes a code, and a side path asks for the email
 * address, checks that it exists and requests a new code. Start wires every button, fills the
 * days-left text once the user record loads, and calls Restart. Restart clears both input fields,
 * returns to the start page and plays the entry tween. Any quit button plays the exit tween and
 * destroys the window when it finishes. Instances are made through the nested Zenject factory.
 */
using UnityEngine;
using Zenject;
using UnityEngine.Serialization;
using TMPro;
using UnityEngine.UI;
using System;
using CalvaVan.UI;
using RSG;
using RSG.Promises;
using SeldeTra;
using Dalton;
using Dalton.Response;
using Localization;
using Temple.Ext;
using UnityEngine.UI.Extensions;
using DG.Tweening;

namespace Common.Login {
    public class VerificationCodeWindow : MonoBehaviour {
        [SerializeField, Header("Defaults")] private Button[] _quitButtons;
        [SerializeField] private PageTweenSettings _pageTweenIn;
        [SerializeField] private PageTweenSettings _pageTweenOut;

        [SerializeField, Space(16)] private PageGroup _pageGroup;
        [SerializeField] private Page _enterEmailPage;
        [SerializeField] private Page _emailSentPage;
        [SerializeField] private Page _enterVerificationCodePage;
        [SerializeField] private Page _successPage;

        [SerializeField, Header("Email")] private TMP_InputField _emailField;
        [SerializeField] private Button _emailButton;
        [SerializeField] private Button _emailReceivedButton;

        [SerializeField, Header("Code")] private TMP_InputField _validationCodeInput;
        /// <summary>
        /// Stays empty unless the user record has an expiration date; it is filled asynchronously
        /// after GetUser resolves.
        /// </summary>
        [SerializeField] private TMP_Text _daysLefText;
        [SerializeField] private Button _validationCodeButton;
        [SerializeField] private Button _gotoResendPageButton;

        [SerializeField, Header("Errors")] private ErrorPageController _errorPage;

        [Inject]  private readonly DaltonService _daltonService;
        [Inject]  private readonly Dalton.Signals.IdentityNotFoundSignal _identityNotFoundSignal;
        [Inject]  private readonly Dalton.Signals.GenericErrorSignal _genericErrorSignal;
        [Inject] private readonly Localizer _localizer;

        private void Start() {
            _emailButton.onClick.AddListener(OnEmailContinue);
            _validationCodeButton.onClick.AddListener(OnValidateCodeContinue);
            _validationCodeButton.interactable = false;
            // The resend button leads to the email page, and the email-received button returns to
            // the start page.
            _gotoResendPageButton.onClick.AddListener(() => {
                _pageGroup.SetCurrentPage(_enterEmailPage);
            });
            _emailReceivedButton.onClick.AddListener(() => {
                _pageGroup.SetStartPage();
            });

            _quitButtons.Each(button => button.onClick.AddListener(QuitWindow));
            _daysLefText.text = string.Empty;
            _daltonService.GetUser()
                .Done(vo => {
                    var coppaDate = vo.GetCoppaExpirationDate();
                    if (!coppaDate.HasValue) { return; }
                    // Remaining time, which is negative once the date has passed.
                    var daysLeft = coppaDate.Value - DateTimeOffset.Now;
                    // The cast truncates toward zero before adding one: 2.4 days gives 3, and -0.5
                    // days gives 0 + 1 = 1.
                    var daysText = (int)daysLeft.TotalDays + 1;
                    // Only the first "{days}" token in the localized text is replaced.
                    _daysLefText.text = _localizer[LanguageKeys.parent_enter_validation_code_days_left].ReplaceFirst("{days}", daysText.ToString());
                });
            Restart();
        }

        private void QuitWindow() {
            // Animates the first child as a RectTransform and tags the tween with this window as
            // its id; the object is destroyed only when the tween completes.
            _pageTweenOut.GetTween(transform.GetChild(0) as RectTransform).SetId(this)
                .Play().OnComplete(() => { Destroy(gameObject); });
        }

        private void Restart() {
            _validationCodeInput.text = string.Empty;
            _emailField.text = string.Empty;

            _pageGroup.SetStartPage();

            _pageTweenIn.GetTween(transform.GetChild(0) as RectTransform).SetId(this).Play();
        }

        private void OnEmailContinue() {
            _emailButton.interactable = false;

            _daltonService.EnsureEmailExists(_emailField.text)
                .Done(() => {
                    // The resend request is started without waiting, so the email-sent page shows
                    // whatever its outcome.
                    _daltonService.RequestResendValidationCode(_emailField.text).Done();
                    _pageGroup.SetCurrentPage(_emailSentPage);
                    _emailField.text = string.Empty;
                }, ex => _errorPage.ShowError(_localizer["error_failed_email"]));
        }

        private void OnValidateCodeContinue() {
            _validationCodeButton.interactable = false;
            var validationCode = _validationCodeInput.text;
            // The code is only upper-cased, not trimmed. On a rejection the handler clears the
            // field and turns the email and code buttons back on for another try.
            _daltonService.EmailConfirm(validationCode.ToUpper()).Done(
                () => {
                    _pageGroup.SetCurrentPage(_successPage);
                }, exception => {
                    _errorPage.ShowError(_localizer[LanguageKeys.parent_error_wrong_code]);
                    _validationCodeInput.text = string.Empty;
                    _emailButton.interactable = true;
                    _validationCodeButton.interactable = true;
                });
        }

        public class Factory : Factory<VerificationCodeWindow> {
        }
    }
}
