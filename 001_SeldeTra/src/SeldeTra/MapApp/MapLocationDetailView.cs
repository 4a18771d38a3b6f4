/*
 * Fills the location detail page. SetLocation resets every child scroll area to its top, fires the
 * viewed trigger, writes the name and description, and starts the image download. It then passes
 * the ids of related characters to the contacts list. ShowStreetView hands the last location set
 * back to the main view, so SetLocation must have run first.
 */
using System.Linq;
using Common.Content;
using Common.Download;
using Common.Repositories;
using SeldeTra.ContactsApp;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace SeldeTra.MapApp {
	public class MapLocationDetailView : MonoBehaviour {

		[SerializeField]
		TMP_Text _locationName;

		[SerializeField]
		TMP_Text _locationDescription;

		[SerializeField]
		RawImage _locationImage;

		[SerializeField]
		RelatedContactsListView _contacts;

		MapsMainView _mainView;

		MapLocation _mapLocation;

		MapLocationDetailsViewedSignal.Trigger _viewedTrigger;

		ImageDownloadSpinner _downloadSpinner;

		CharacterRepository _characterRepository;

		[Inject]
		void Construct(MapsMainView mainView, ImageDownloadSpinner downloadSpinner, MapLocationDetailsViewedSignal.Trigger viewedTrigger, CharacterRepository characterRepository) {
			_mainView = mainView;
			_downloadSpinner = downloadSpinner;
			_viewedTrigger = viewedTrigger;
			_characterRepository = characterRepository;
		}

		public void ShowStreetView() {
			_mainView.ShowStreetView(_mapLocation);
		}

		public void SetLocation(MapLocation mapLocation) {
			ResetScrollPosition();
			_viewedTrigger.Fire(mapLocation);
			_mapLocation = mapLocation;
			_locationName.text = mapLocation.Name;
			_locationDescription.text = mapLocation.Description;
			_downloadSpinner.DownloadTo(_mapLocation.ImageUrl, _locationImage);
			SetRelatedCharacters();
		}

		void SetRelatedCharacters() {
			// Checks every character from the repository and keeps those whose RelatedLocations
			// contains this location's id; the LINQ query is deferred, so it runs when the
			// contacts list enumerates it.
			var characters = _characterRepository
				.GetAllCharacters()
				.Where(c => c.RelatedLocations.Contains(_mapLocation.Id))
				.Select(character => character.Id);
			_contacts.SetRelatedCharacters(characters);
		}

		void ResetScrollPosition() {
			var scrollRects = GetComponentsInChildren<ScrollRect>();
			for (int i = 0; i < scrollRects.Length; i++) {
				// In normalized scroll coordinates (0, 1) is the top-left corner, so each scroll
				// area starts at its top.
				scrollRects[i].normalizedPosition = new Vector2(0, 1);
			}
		}
	}
}
