/*
 * Turns a failure reason into a localized message on the failure page.
 */
using Localization;
using TMPro;
using UnityEngine;
using Zenject;

namespace SeldeTra.EpisodeListenerApp
{
    public class FailedPageView : MonoBehaviour
    {
        [Inject] private Localizer _localizer;
        [SerializeField] private TextMeshProUGUI _errorText;

        public void HandleFailedEpisode(string errorMessage)
        {
            // Known reasons map to their own keys. "None" and any other string, such as a raw
            // ACRCloud status message, fall back to the unknown-error text.
            switch (errorMessage)
            {
            case "Multiple":
                    _errorText.text = _localizer["collect_error_multiple"];
                    break;
                case "Serialize":
                    _errorText.text = _localizer["collect_error_serialize"];
                    break;
                 case "WaitDay":
                    _errorText.text = _localizer["collect_error_wait"];
                    break;
                 case "NoMic":
                    _errorText.text = _localizer["collect_error_no_mic"];
                    break;
                 case "None":
                default:
                    _errorText.text = _localizer["collect_error_unknown"];
                    break;
            }
        }
    }
}
