/*
 * Shows one map location's image, title and description, looked up by id in the injected
 * repository. The object hides itself when the id is not found. A click launches the app described
 * by _mapSettings, passing MapAppLaunchArgs with the same id. Dependencies arrive through
 * Construct, so SetLocation and clicks need injection to have run first.
 */
using UnityEngine;
using SeldeTra;
using SeldeTra.History;
using Zenject;
using Common.Content;
using TMPro;
using UnityEngine.UI;
using Localization;
using CalvaVan.UI;
using Common.Download;
using Common.Repositories;

namespace SeldeTra.MapApp {
    public class LocationDetailItemView : MonoBehaviour {
        [SerializeField] RawImage _mapImage;
        [SerializeField] TMP_Text _mapTitle;
        [SerializeField] TMP_Text _mapDescription;
        [SerializeField] SeldeTraSettings _mapSettings;

        private Common.Download.ImageDownloadSpinner _imageDownloader;
        private Common.Repositories.MapLocationRepository _locationRepository;
        private uint _locationId;
        private LaunchAppCommand _launchAppCommand;

        [Inject]
        void Construct(Common.Download.ImageDownloadSpinner imageDownloader,
            Common.Repositories.MapLocationRepository locationRepository, LaunchAppCommand launchAppCommand) {
            _imageDownloader = imageDownloader;
            _locationRepository = locationRepository;
            _launchAppCommand = launchAppCommand;
        }

        public void SetLocation(uint locationId) {
            // The id is stored even when the lookup fails, so a later click still launches with
            // it.
            _locationId = locationId;
            UpdateInfo();
        }

        private void UpdateInfo() {
            var location = _locationRepository.GetLocationById(_locationId);
            if (location != null) {
                gameObject.SetActive(true);
                // The image is fetched asynchronously through the downloader, while the texts are
                // set at once.
                _imageDownloader.DownloadTo(location.ImageUrl, _mapImage);
                _mapTitle.text = location.Name;
                _mapDescription.text = location.Description;
            }
            else {
                gameObject.SetActive(false);
            }
        }

        public void OnLocationClick() {
            _launchAppCommand.Execute(_mapSettings, new MapAppLaunchArgs(_locationId));
        }
    }
}
