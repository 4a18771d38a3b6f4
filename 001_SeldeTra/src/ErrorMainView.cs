/*
 * Fills the error screen from the errors collected by ErrorController. The first error's short
 * message goes to the user, and every error's full text goes to a debug page; that text is also
 * copied to the system clipboard and logged. The OK button hides all pages and then asks
 * AppController to recover. Holding ErrorDebugButton opens the debug page and, five seconds later,
 * makes the overlay visible.
 */
using System.Collections.Generic;
using DG.Tweening;
using global::SeldeTra.History;
using CalvaVan;
using CalvaVan.Common;
using CalvaVan.HomeOverlay;
using CalvaVan.SeldeTra.Error;
using CalvaVan.UI;
using CalvaVan.Utils;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Serialization;
using System.Text;
using System.Linq;
using Zenject;


public class ErrorMainView : MonoBehaviour
{
    [SerializeField]
    private PageGroup _errorPageGroup;

    [SerializeField]
    private Page _debugErrorPage;

    [SerializeField]
    private Button _okButton;

    [SerializeField, FormerlySerializedAs("_errorText")]
    private TMP_Text _fullErrorsText;

    [SerializeField]
    private TMP_Text _userErrorMessageText;

    [Inject]
    private HistoryController _historyController;

    [Inject]
    private ErrorController _errorController;

    private AppController _appController;
    private SetOverlayVisibleSignal.Trigger _overlayTrigger;

    [Inject]
    private void Construct(AppController appController, SetOverlayVisibleSignal.Trigger overlayTrigger)
    {
        _appController = appController;

        _overlayTrigger = overlayTrigger;
    }

    private void Start()
    {
        // GetErrors empties the controller's queue, and First throws on an empty sequence, so this
        // view expects at least one error to be queued when it starts.
        var allErrors = _errorController.GetErrors();
        SetErrorMessage(allErrors.First());
        SetFullErrorMessages(allErrors);

        _okButton.onClick.AddListener(CloseErrorView);
    }

    private void OnDestroy()
    {
        _okButton.onClick.RemoveListener(CloseErrorView);
    }

    public void ShowDebugErrorPage()
    {
        _errorPageGroup.SetCurrentPage(_debugErrorPage);
        DOVirtual.DelayedCall(5f, () => _overlayTrigger.Fire(true));
    }

    private void CloseErrorView()
    {
        // Disabled at once, so further taps cannot start another hide-and-recover run.
        _okButton.interactable = false;
        _errorPageGroup.HideAllPromise()
            .Done(() => _appController.RecoverFromError());
    }

    private void SetFullErrorMessages(IEnumerable<ErrorMessage> allErrors)
    {
        var errorText = new StringBuilder();

        foreach (var error in allErrors)
        {
            errorText.AppendLine(error.FullError);
            // Each full error is followed by a blank line.
            errorText.AppendLine();
        }

        _fullErrorsText.text = errorText.ToString();
        // The same text goes to the system clipboard so it can be pasted elsewhere.
        GUIUtility.systemCopyBuffer = _fullErrorsText.text;

        Debug.LogFormat("<color=#a00>{0}</color>", _fullErrorsText.text);
    }

    private void SetErrorMessage(ErrorMessage errorMessage)
    {
        // Example: a message "Timeout" is shown as "(Timeout)".
        _userErrorMessageText.text = $"({errorMessage.Message})";
    }
}
