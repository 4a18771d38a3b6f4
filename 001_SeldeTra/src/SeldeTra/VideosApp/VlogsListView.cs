/*
 * Fills an EnhancedScroller with the vlogs the player has unlocked. Awake filters the repository's
 * vlogs once through PlayerController, then sets this object as the scroller's delegate and
 * reloads it. The scroller then asks for the cell count, a fixed cell size and each cell.
 * GetRecycledOrNew supplies each cell, given the vlog and a lambda that creates one through the
 * vlog item factory.
 */
using System.Linq;
using Common.Content;
using Common.Repositories;
using Common.User;
using EnhancedUI.EnhancedScroller;
using CalvaVan.UI;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace SeldeTra.VideosApp
{
    public class VlogsListView : MonoBehaviour, IEnhancedScrollerDelegate
    {
        [SerializeField]
        private EnhancedScroller _enhancedScroller;

        private VlogListItemView.Factory _vlogItemFactory;
        private VlogRepository _vlogRepository;
        private PlayerController _playerController;

        private VlogVideo[] _unlockedVlogs;

        [Inject]
        private void Construct(
            VlogRepository vlogRepository, 
            VlogListItemView.Factory vlogItemFactory,
            PlayerController playerController)
        {
            _vlogRepository = vlogRepository;
            _vlogItemFactory = vlogItemFactory;
            _playerController = playerController;
        }
        
        private void Awake()
        {
            // The filter runs only here, so a vlog unlocked while this view exists does not appear
            // until the view is created again.
            _unlockedVlogs = _vlogRepository
                .GetVlogs()
                .Where(video => _playerController.IsItemUnlocked(video))
                .ToArray();

            _enhancedScroller.Delegate = this;
            _enhancedScroller.ReloadData();
        }
        
        public int GetNumberOfCells(EnhancedScroller scroller)
        {
            return _unlockedVlogs.Length;
        }

        public float GetCellViewSize(EnhancedScroller scroller, int dataIndex)
        {
            // Every cell gets the same size of 250, whatever its content.
            return 250;
        }

        public EnhancedScrollerCellView GetCellView(EnhancedScroller scroller, int dataIndex, int cellIndex)
        {
            VlogVideo vlog = _unlockedVlogs.ElementAtCycled(dataIndex);
            return scroller.GetRecycledOrNew(vlog, () => _vlogItemFactory.Create(vlog));
        }
    }
}
