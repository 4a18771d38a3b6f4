/*
 * Detail page for one map location, filled by SetLocation. SetLocation scrolls every child
 * ScrollRect back to its start, fires the viewed signal, and fills the name, description and
 * image. It then passes the ids of all characters linked to this location to the related contacts
 * list. ShowStreetView passes the stored location to MapsMainView, so SetLocation must have been
 * called before it.
 */
using System.Collections.Generic;
using System.Linq;
using CalvaVan.Common;
using CalvaVan.Common.Signals;
using CalvaVan.Utils;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace CalvaVan.SeldeTra.MapApp
{
    public class MapLocationDetailView: MonoBehaviour
    {
        [SerializeField]
        private TMP_Text _locationName;
        [SerializeField]
        private TMP_Text _locationDescription;
        [SerializeField]
        private RawImage _locationImage;
        [SerializeField]
        private RelatedContactsListView _contacts;

        private MapsMainView _mainView;
        private MapLocation _mapLocation;
        private MapLocationDetailsViewedSignal.Trigger _viewedTrigger;
        private ImageDownloadSpinner _downloadSpinner;
        private CharacterRepository _characterRepository;

        [Inject]
        private void Construct(MapsMainView mainView, ImageDownloadSpinner downloadSpinner, MapLocationDetailsViewedSignal.Trigger viewedTrigger,
            CharacterRepository characterRepository)
        {
            _mainView = mainView;
            _downloadSpinner = downloadSpinner;
            _viewedTrigger = viewedTrigger;
            _characterRepository = characterRepository;
        }

        /// <summary>
        /// Uses the location from the latest SetLocation; before the first call this passes null to
        /// MapsMainView.
        /// </summary>
        public void ShowStreetView()
        {
            _mainView.ShowStreetView(_mapLocation);
        }
 
        public void SetLocation(MapLocation mapLocation)
        {
            ResetScrollPosition();

            // The signal fires before the fields change, so the page still holds the previous
            // location while listeners run.
            _viewedTrigger.Fire(mapLocation);

            _mapLocation = mapLocation;

            _locationName.text = mapLocation.Name;
            _locationDescription.text = mapLocation.Description;

            _downloadSpinner.DownloadTo(_mapLocation.ImageUrl, _locationImage);
            SetRelatedCharacters();
        }

        private void SetRelatedCharacters()
        {
            // Takes every character whose RelatedLocations contains this location's id. The query
            // is lazy, so it runs when the contacts view enumerates it.
            IEnumerable<uint> characters = _characterRepository.GetAllCharacters()
                .Where(c => c.RelatedLocations.Contains(_mapLocation.Id))
                .Select(character => character.Id);

            _contacts.SetRelatedCharacters(characters);
        }

        private void ResetScrollPosition()
        {
            // Includes inactive children is not requested, so only ScrollRects on active objects
            // are reset.
            ScrollRect[] scrollRects = GetComponentsInChildren<ScrollRect>();

            for (int i = 0; i < scrollRects.Length; i++)
            {
                // A normalizedPosition of (0, 1) puts each scroll view at its left and top edge.
                scrollRects[i].normalizedPosition = new Vector2(0, 1);
            }
        }
    }
}
