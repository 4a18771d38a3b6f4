/*
 * Shows the error screen: a short localized message for the first queued error, and the full text
 * of every error under a header with the time, device model and OS. It drains ErrorController on
 * start and again whenever the app is launched with arguments. OK hides the pages and hands the
 * first error to AppController to recover. The debug page shows the overlay again after five
 * seconds.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using DG.Tweening;
using CalvaVan.UI;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;
using Zenject;
using HomeOverlay;
using Localization;
using TMPro;

namespace SeldeTra.ErrorApp
{
	public class ErrorMainView : MonoBehaviour
	{
		[SerializeField] private PageGroup _errorPageGroup;
		[SerializeField] private Page _debugErrorPage;
		
		[SerializeField] private Button _okButton; 

		[SerializeField, FormerlySerializedAs("_errorText")] private TMP_Text _fullErrorHeaderText; 
		[SerializeField] private TMP_Text _fullErrorsText;
		[SerializeField] private TMP_Text _userErrorMessageText;
		
		[Inject] private AppController _appController;
		[Inject] private History.HistoryController _historyController;
		[Inject] private ErrorController _errorController;
		[Inject] private SetOverlayVisibleCommand _setOverlayVisibleCommand;
		[Inject] private QuavaVioDidLaunchWithArgsSignal _launchedWithArgsSignal;

		[Inject] private Localizer _localizer;

		private ErrorMessage _firstErrorMessage;
		private List<ErrorMessage> _allErrors;

		private void Start()
		{
			_allErrors = _errorController.GetErrors().ToList();
			// The first error decides both the user message and the recovery path.
			_firstErrorMessage = _allErrors.First();
			
			SetErrorMessage(_firstErrorMessage);
			SetFullErrorMessages(_allErrors);
			_okButton.onClick.AddListener(CloseErrorView);
			// An error that arrives while this screen is open launches it again: it joins the
			// full errors here instead of waiting for the next error screen.
			_launchedWithArgsSignal.Event += AddLaterErrors;
			
			_fullErrorHeaderText.text = $"Something went wrong ({System.DateTime.Now:g}, {SystemInfo.deviceModel}, {SystemInfo.operatingSystem}):";
		}

		private void OnDestroy()
		{
			_okButton.onClick.RemoveListener(CloseErrorView);
			_launchedWithArgsSignal.Event -= AddLaterErrors;
		}

		private void AddLaterErrors(QuavaVioLaunchArgs args)
		{
			_allErrors.AddRange(_errorController.GetErrors());
			SetFullErrorMessages(_allErrors);
		}

		public void ShowDebugErrorPage()
		{
			_errorPageGroup.SetCurrentPage(_debugErrorPage);
			DOVirtual.DelayedCall(5f, () => _setOverlayVisibleCommand.Execute(true));
		}

		private void CloseErrorView()
		{
			// Disabled at once so repeated taps cannot start closing twice.
			_okButton.interactable = false;
			_errorPageGroup.HideAllPromise().Done(() => _appController.RecoverFromError(_firstErrorMessage));
		}

		private void SetFullErrorMessages(IEnumerable<ErrorMessage> allErrors)
		{
			var fullErrorsBuilder = new StringBuilder();
			foreach (var error in allErrors)
			{
				fullErrorsBuilder.AppendLine(error.FullError);
				fullErrorsBuilder.AppendLine();
			}

			_fullErrorsText.text = fullErrorsBuilder.ToString();
		}

		private void SetErrorMessage(ErrorMessage errorMessage)
		{
			var niceErrorMessage = NicyfyErrorMessage(errorMessage);
			// The message is wrapped in brackets, so an empty message shows as "()".
			_userErrorMessageText.text = $"({niceErrorMessage})";
		}

		/// <summary>
		/// Lookup order: an empty message gives an empty string; otherwise the localized error
		/// code, then the localized HTTP status description, then the no-internet text when the
		/// message mentions "resolve host", else the raw message. For example, a network error with
		/// an empty code and the message "Could not resolve host" gives the error_no_internet text
		/// unless its status description is a localizer key.
		/// </summary>
		private string NicyfyErrorMessage(ErrorMessage errorMessage)
		{
			if(string.IsNullOrEmpty(errorMessage.Message))
				return string.Empty;

			if (!string.IsNullOrEmpty(errorMessage.Code) && _localizer.HasKey(errorMessage.Code))
				return _localizer[errorMessage.Code];

			if(errorMessage.Response != null && _localizer.HasKey(errorMessage.Response.StatusDescription))
				return _localizer[errorMessage.Response.StatusDescription];
			
			if (errorMessage.Message.Contains("resolve host"))
				return _localizer["error_no_internet"];

			return errorMessage.Message;
		}
	}
}
