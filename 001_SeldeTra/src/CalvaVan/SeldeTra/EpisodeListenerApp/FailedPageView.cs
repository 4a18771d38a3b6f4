/*
 * Maps the failure reason codes carried by EpisodeDetectionFailedSignal to user-facing text on the
 * failed page.
 */
using UnityEngine;
using TMPro;

namespace CalvaVan.SeldeTra.EpisodeListenerApp
{
    public class FailedPageView : MonoBehaviour
    {
        [SerializeField]
        private TextMeshProUGUI _errorText;

        public void HandleFailedEpisode(string errorMessage)
        {
            // Any code not listed here leaves the text as it was. "None" comes from the controller
            // and TimedListener, while "WaitDay" and "NoMic" come from TimedListener.
            switch (errorMessage)
            {
                case "None":
                    _errorText.text = "Failed to detect an episode; make sure the sound is loud enough.";
                    break;
                case "Multiple":
                    _errorText.text = "Please try again, I am not sure which episode this was.";
                    break;
                case "Serialize":
                    _errorText.text = "It seems my detection system is broken, please try again later.";
                    break;
                case "WaitDay":
                    _errorText.text = "We just matched this episode, let's watch a few other episodes first before we watch this one again.";
                    break;
                case "NoMic":
                    _errorText.text = "The Collect app needs to use your microphone.\n\nGo to device settings, find CalvaVan and enable your microphone.";
                    break;
            }
        }
    }
}
