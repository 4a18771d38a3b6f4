/*
 * Horizontal EnhancedScroller page that lists every map location as a MapLocationView cell and can
 * jump to one by id. The location list is read from MapLocationRepository once and cached. The
 * page becomes the scroller's delegate only on the first FocusOn, which then reloads the data.
 * Each cell is 90% of the page's width.
 */
using System.Collections.Generic;
using System.Linq;
using EnhancedUI.EnhancedScroller;
using CalvaVan.Common;
using CalvaVan.SeldeTra.MapApp;
using CalvaVan.UI;
using UnityEngine;
using Zenject;

public class MapLocationPageView : MonoBehaviour, IEnhancedScrollerDelegate
{
    [SerializeField]
    private EnhancedScroller _enhancedScroller;

    [SerializeField]
    private EnhancedScroller.TweenType _tweenType;
    [SerializeField]
    private CanvasGroup _locations;

    private MapLocationRepository _mapLocationRepository;
    private MapLocationView.Factory _locationViewFactory;

    private List<MapLocation> _locationsList;

    [Inject]
    private void Construct(MapLocationRepository mapLocationRepository, MapLocationView.Factory locationViewFactory)
    {
        _mapLocationRepository = mapLocationRepository;
        _locationViewFactory = locationViewFactory;
    }

    void OnDestroy()
    {
        // Detaches from the scroller so it no longer calls back into a destroyed page.
        _enhancedScroller.Delegate = null;
    }

    public void FocusOn(uint id)
    {
        // FindIndex gives -1 when no location has this id, and that value is passed on to
        // JumpToDataIndex.
        int locationIndex = GetLocationList().FindIndex(l => l.Id == id);

        // The delegate is set here rather than in Construct, so the scroller's data is loaded on
        // the first focus request.
        if (_enhancedScroller.Delegate == null)
        {
            _enhancedScroller.Delegate = this;
            _enhancedScroller.ReloadData();
        }

        _enhancedScroller.JumpToDataIndex(locationIndex);
    }

    public int GetNumberOfCells(EnhancedScroller scroller)
    {
        return GetLocationList().Count;
    }

    public float GetCellViewSize(EnhancedScroller scroller, int dataIndex)
    {
        // Example: a page 1000 units wide gives cells 900 units wide. Every index gets the same
        // size.
        return (transform as RectTransform).rect.width * 0.9f;
    }

    public EnhancedScrollerCellView GetCellView(EnhancedScroller scroller, int dataIndex, int cellIndex)
    {
        MapLocation mapLocation = GetLocationList().ElementAtCycled(dataIndex);
        // The lambda builds a new MapLocationView through the factory for this location when the
        // scroller has no cell to reuse.
        return scroller.GetRecycledOrNew(mapLocation, () =>
        {
            return _locationViewFactory.Create(mapLocation);
        });
    }

    private List<MapLocation> GetLocationList()
    {
        // Cached on first use, so locations added to the repository later do not appear on this
        // page.
        if (_locationsList == null)
        {
            IEnumerable<MapLocation> locations = _mapLocationRepository.GetAllLocations();
            _locationsList = locations.ToList();
        }
        return _locationsList;
    }
}
