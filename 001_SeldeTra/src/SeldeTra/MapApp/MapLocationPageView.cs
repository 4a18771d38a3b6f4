/*
 * Supplies the location cards to an EnhancedScroller. The location list is read from the
 * repository on first use and then cached, so later repository changes are not seen. FocusOn
 * registers this view as the scroller delegate and reloads the data on its first call only, then
 * jumps to the matching card. OnDestroy clears the delegate so the scroller stops calling back.
 */
using Common.Content;
using System.Collections.Generic;
using System.Linq;
using Common.Repositories;
using UnityEngine;
using Zenject;
using CalvaVan.UI;
using EnhancedUI.EnhancedScroller;
using System;

namespace SeldeTra.MapApp {
	public class MapLocationPageView : MonoBehaviour, IEnhancedScrollerDelegate {

		[SerializeField]
		EnhancedScroller _enhancedScroller;

		[SerializeField]
		EnhancedScroller.TweenType _tweenType;

		[SerializeField]
		CanvasGroup _locations;

		MapLocationRepository _mapLocationRepository;

		MapLocationView.Factory _locationViewFactory;

		List<MapLocation> _locationsList;

		[Inject]
		void Construct(MapLocationRepository mapLocationRepository, MapLocationView.Factory locationViewFactory) {
			_mapLocationRepository = mapLocationRepository;
			_locationViewFactory = locationViewFactory;
		}

		void OnDestroy(){
			_enhancedScroller.Delegate = null;
		}

		public void FocusOn(uint id){
			// FindIndex gives -1 when no location has the id, and that -1 is passed to
			// JumpToDataIndex unchanged.
			int index = GetLocationList().FindIndex(l => l.Id == id);
			if(_enhancedScroller.Delegate == null){
				_enhancedScroller.Delegate = this;
				_enhancedScroller.ReloadData();
			}
			_enhancedScroller.JumpToDataIndex(index);
		}

		public int GetNumberOfCells(EnhancedScroller scroller){
			return GetLocationList().Count;
		}

		public float GetCellViewSize(EnhancedScroller scroller, int dataIndex){
			// Each cell is 90 percent of this view's width, e.g. 360 units for a 400-wide view.
			return (transform as RectTransform).rect.width * 0.9f;
		}

		public EnhancedScrollerCellView GetCellView(EnhancedScroller scroller, int dataIndex, int cellIndex){
			// The scroller's data index goes through ElementAtCycled; GetRecycledOrNew reuses a
			// cell view or builds one through the factory with this location.
			MapLocation data = GetLocationList().ElementAtCycled(dataIndex);
			return scroller.GetRecycledOrNew(data, () => _locationViewFactory.Create(data));
		}

		private List<MapLocation> GetLocationList(){
			if(_locationsList == null){
				IEnumerable<MapLocation> locations = _mapLocationRepository.GetAllLocations();
				_locationsList = locations.ToList();
			}
			return _locationsList;
		}
	}
}
