/*
 * Launchpad icon that labels itself with the localized app name. When its button is clicked, it
 * fires LaunchAppCommand for its serialized app settings with null launch args, which records the
 * launch in history.
 */
using Localization;
using SeldeTra.History;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace SeldeTra.LaunchpadApp
{
    public class AppIconView : MonoBehaviour
    {
        [SerializeField]
        private SeldeTraSettings _appSettings;
        
        [SerializeField]
        private Button _button;

        [SerializeField]
        private TMP_Text _labelText;

        private LaunchAppCommand _launchAppCommand;

        public SeldeTraSettings AppSettings => _appSettings;
        
        [Inject]
        private void Construct(LaunchAppCommand launchAppCommand, Localizer localizer)
        {
            _launchAppCommand = launchAppCommand;

            // The label is optional; icons without a text field skip localization.
            if (_labelText != null)
                _labelText.text = localizer[_appSettings.Label];
        }

        private void Start()
        {
            _button.onClick.AddListener(Launch);
        }

        private void Launch()
        {
            _launchAppCommand.Execute(_appSettings, null);
        }
    }
}
