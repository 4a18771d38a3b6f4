/*
 * Shows a task marker on a launchpad icon when the player's active job belongs to the same app. It
 * compares PlayerJobController's active settings with those of the sibling AppIconView.
 */
using SeldeTra.ForHireApp;
using UnityEngine;
using Zenject;

namespace SeldeTra.LaunchpadApp
{
    [RequireComponent(typeof(AppIconView))]
    public class AppJobIndicatorView : MonoBehaviour
    {
        [SerializeField]
        private GameObject _taskIndicator;

        [Inject]
        private PlayerJobController _playerJobController;

        private SeldeTraSettings _appSettings;

        private void Awake()
        {
            var appIconView = GetComponent<AppIconView>();
            _appSettings = appIconView.AppSettings;
        }

        private void Start()
        {
            // Checked once at Start, so later job changes do not update the marker.
            if (_taskIndicator != null)
                _taskIndicator.SetActive(_playerJobController.GetActiveSeldeTraSettings() == _appSettings);
        }
    }
}
