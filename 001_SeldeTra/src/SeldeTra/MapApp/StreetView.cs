/*
 * Builds the street view for one location. SetStreetView fires the explored trigger, reports the
 * visit to the backend and rebuilds the scroll content with one part per street background. If the
 * active job's map item task points at this location, that task's item is placed in the street.
 * While enabled it listens for content updates; an update for the active job's id destroys the
 * placed items and places them again. Disabling stops listening and forgets the location.
 */
using System.Collections.Generic;
using GalnoRex.Content;
using UnityEngine;
using UnityEngine.UI;
using Common.Content;
using SeldeTra.ForHireApp;
using Zenject;
using GalnoRex;
using Common.Repositories;
using Common.Download;
using Common.User;

namespace SeldeTra.MapApp {
	public class StreetView : MonoBehaviour {

		[SerializeField]
		ScrollRect _streetViewScrollRect;

		[Inject]
		BackendService _backendService;

		StreetViewPart.Factory _streetViewFactory;

		MapLocationItemRepository _locationItemRepository;

		PlayerJobController _playerJobController;

		StreetViewItem.Factory _streetViewItemFactory;

		MapLocationExploredSignal.Trigger _exploredTrigger;

		ContentUpdatedSignal _contentUpdatedSignal;

		[Inject]
		void Construct(PlayerJobController playerJobController, 
			StreetViewPart.Factory streetViewFactory, 
			MapLocationItemRepository locationItemRepository,
			StreetViewItem.Factory streetViewItemFactory,
			MapLocationExploredSignal.Trigger exploredTrigger,
			ContentUpdatedSignal contentUpdatedSignal){

			_playerJobController = playerJobController;
			_streetViewFactory = streetViewFactory;
			_streetViewItemFactory = streetViewItemFactory;
			_exploredTrigger = exploredTrigger;
			_locationItemRepository = locationItemRepository;
			_contentUpdatedSignal = contentUpdatedSignal;
		}

		void OnEnable(){
			_contentUpdatedSignal.Event += HandleContentUpdated;
		}

		void OnDisable(){
			_contentUpdatedSignal.Event -= HandleContentUpdated;
			_location = null;
		}

		private void HandleContentUpdated(uint id){
			PlayerJob job = _playerJobController.GetActiveJob();
			if(job != null){
				if(id == job.Id){
					// Inactive items are included, so hidden ones are removed as well.
					foreach(StreetViewItem existingItem in _streetViewScrollRect.content.GetComponentsInChildren<StreetViewItem>(true)){
						Destroy(existingItem.gameObject);
					}
					SetJobLocation();
				}
			}
		}

		MapLocation _location;

		public void SetStreetView(MapLocation location){
			_location = location;
			_exploredTrigger.Fire(_location);
			_backendService.MapLocationVisit(location.Id);
			SetStreet();
			SetJobLocation();
		}

		void SetStreet(){
			// Removes the previous location's parts and items before building the new street.
			_streetViewScrollRect.content.transform.DestroyAllChildren();
			List<string> parts = _location.StreetBackgrounds;
			for(int i = 0; i < parts.Count; i++){
				StreetViewPart streetViewPart = _streetViewFactory.Create(parts[i]);
				streetViewPart.transform.SetParent(_streetViewScrollRect.content, false);
			}
			// The street opens scrolled to its middle.
			_streetViewScrollRect.horizontalNormalizedPosition = 0.5f;
		}

		void SetJobLocation(){
			JobVO.Task task = _playerJobController.GetActiveMapItemTask();
			if(task != null && task.map_location_id == _location.Id){
				CreateJobItem(task);
			}
		}
		

		void CreateJobItem(JobVO.Task task) {
			// A task whose item is missing from the repository only logs a warning.
			LocationItem mapItem = _locationItemRepository.GetLocationItemOfId(task.content_item_id);
			if (mapItem != null) {
				string url = mapItem.Image;
				StreetViewItem itemView = _streetViewItemFactory.Create(url, task.content_item_id, task.static_item);
				RectTransform rect = itemView.GetComponent<RectTransform>();
				rect.SetParent(_streetViewScrollRect.content, false);
				// Task y is negated, e.g. (200, 150) becomes (200, -150), so a larger task y
				// places the item lower.
				Vector2 postion = new Vector2(task.position_x, task.position_y * -1);
				// A zero position is read as unset; the item goes to half the content size with y
				// flipped, e.g. a 2000 by 600 content gives (1000, -300).
				if(postion == Vector2.zero){
					Debug.LogWarning("No postion found for the location item, setting it to the center");
					postion = (_streetViewScrollRect.content.rect.size / 2);
					postion.y *= -1;
				}
				rect.anchoredPosition = postion;
			} else {
				Debug.LogWarning("No location item found");
			}
		}
	}
}
