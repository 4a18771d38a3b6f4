/*
 * Shows an error page inside the parent PageGroup whenever one of three injected error signals
 * fires, putting the message on the page and remembering which page was showing. Signal
 * subscriptions are made on enable. If Zenject has not called Construct yet, a coroutine waits for
 * injection before subscribing. The Try Again button runs a replaceable action, which by default
 * returns the group to its start page.
 */
using System;
using System.Collections;
using Localization;
using GalnoRex;
using GalnoRex.Signals;
using CalvaVan.UI;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Dalton.Signals;
using Dalton.Response.ErrorVO;
using RestSharp;
using Zenject;

namespace Common.Login
{
    [RequireComponent(typeof(PageGroup))]
    public class ErrorPageController : MonoBehaviour
    {
        [SerializeField]
        private Page _errorPage;

        [SerializeField]
        private TMP_Text _errorMessageText;

        [SerializeField]
        private Button _errorTryAgainButton;

        private NetworkErrorSignal _networkErrorSignal;
        private BackendErrorSignal _backendErrorSignal;
        private GenericErrorSignal _daltonErrorSignal;

        [Inject]
        private Localizer _localizer;

        private PageGroup _pageGroup;
        private Page _lastPage;
        private Action _tryAgainAction;

        /// <summary>
        /// Set by Construct; OnEnable reads it to decide whether subscribing must be deferred until
        /// injection.
        /// </summary>
        private bool _hasInjected;

        [Inject]
        private void Construct(NetworkErrorSignal networkErrorSignal, BackendErrorSignal backendErrorSignal, GenericErrorSignal daltonErrorSignal)
        {
            _networkErrorSignal = networkErrorSignal;
            _backendErrorSignal = backendErrorSignal;
            _daltonErrorSignal = daltonErrorSignal;
            _hasInjected = true;
        }

        private void Awake()
        {
            _pageGroup = GetComponentInParent<PageGroup>();
            // Default retry behaviour until SetTryAgainAction replaces it.
            _tryAgainAction = () => _pageGroup.SetStartPage();
        }

        private void OnEnable()
        {
            if (!_hasInjected)
            {
                StartCoroutine(WaitForInjection());
            }
            else
            {
                SubscribeToEvents();
            }
        }

        /// <summary>
        /// Covers OnEnable running before injection: WaitUntil checks each frame until Construct
        /// has run, then subscribes.
        /// </summary>
        IEnumerator WaitForInjection()
        {
            yield return new WaitUntil(() => _hasInjected);
            SubscribeToEvents();
        }

        private void SubscribeToEvents()
        {
            if (_hasInjected)
            {
                _backendErrorSignal.Event += HandleBackendError;
                _networkErrorSignal.Event += HandleNetworkError;
                _daltonErrorSignal.Event  += HandleDaltonError;

                _errorTryAgainButton.onClick.AddListener(HandleTryAgainButton);
            }
        }

        private void OnDisable()
        {
			_backendErrorSignal.Event -= HandleBackendError;
            _networkErrorSignal.Event -= HandleNetworkError;
            _daltonErrorSignal.Event -= HandleDaltonError;

            _errorTryAgainButton.onClick.RemoveListener(HandleTryAgainButton);
        }

        public void ShowError(string message)
        {
            // Records the page being left before switching to the error page.
            _lastPage = _pageGroup.CurrentPage;
            _errorMessageText.text = message;
            _pageGroup.SetCurrentPage(_errorPage);
        }

        /// <summary>
        /// Replaces the retry action outright; the start-page default from Awake is not kept.
        /// </summary>
        public void SetTryAgainAction(Action action)
        {
            _tryAgainAction = action;
        }

        private void HandleBackendError(ErrorResponseVO error, string fullError, IRestResponse response)
        {
            ShowError(error.message);
        }

        private void HandleNetworkError(string message, string fullError, IRestResponse response)
        {
            ShowError(message);
        }

        private void HandleDaltonError(Error error)
        {
            // Uses the localized text when the error code is a known localization key, otherwise
            // the raw message from the error.
            ShowError(_localizer.HasKey(error.error) ? _localizer[error.error] : error.message);
        }

        /// <summary>
        /// Runs the action last passed to SetTryAgainAction, or the start-page default if none was
        /// set.
        /// </summary>
        private void HandleTryAgainButton()
        {
            _tryAgainAction();
        }


    }
}
