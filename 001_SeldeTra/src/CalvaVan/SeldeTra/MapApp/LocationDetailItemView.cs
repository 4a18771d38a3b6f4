/*
 * List item that shows one location, looked up by id, and opens the map app on that location when
 * clicked. SetLocation stores the id and refreshes the image, title and description from
 * MapLocationRepository. If the id is unknown, the whole item is hidden. The click sends the
 * stored id to LaunchAppCommand, together with the settings asset assigned in the Inspector.
 */
using CalvaVan.Common;
using CalvaVan.Utils;
using SeldeTra.History;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace CalvaVan.SeldeTra.MapApp
{
	public class LocationDetailItemView : MonoBehaviour 
	{
		[SerializeField]
		private RawImage _mapImage;
		[SerializeField]
		private TMP_Text _mapTitle;
		[SerializeField]
		private TMP_Text _mapDescription;
		[SerializeField]
		private SeldeTraSettings _mapSettings;
		
		private ImageDownloadSpinner _imageDownloader;
		private MapLocationRepository _locationRepository;
		/// <summary>
		/// The last id passed to SetLocation; OnLocationClick reuses it even if the lookup for it
		/// failed.
		/// </summary>
		private uint _locationId;

        private LaunchAppCommand _launchAppCommand;

        [Inject]
		private void Construct(ImageDownloadSpinner imageDownloader, MapLocationRepository locationRepository, LaunchAppCommand launchAppCommand)
		{
			_imageDownloader = imageDownloader;
			_locationRepository = locationRepository;
            _launchAppCommand = launchAppCommand;
        }

		public void SetLocation(uint locationId)
		{
			_locationId = locationId;
			UpdateInfo();
		}

		private void UpdateInfo()
		{
			MapLocation mapLocation = _locationRepository.GetLocationById(_locationId);

			// An unknown id deactivates this GameObject, and a later SetLocation with a known id
			// activates it again.
			if (mapLocation != null)
			{
				gameObject.SetActive(true);
				_imageDownloader.DownloadTo(mapLocation.ImageUrl, _mapImage);
				_mapTitle.text = mapLocation.Name;
				_mapDescription.text = mapLocation.Description;
			}
			else
			{
				gameObject.SetActive(false);
			}
		}

		public void OnLocationClick()
		{
            // MapAppLaunchArgs carries only the location id; _mapSettings tells the command which
            // app to launch.
            _launchAppCommand.Execute(_mapSettings, new MapAppLaunchArgs(_locationId)); 
        }
	}
}
