/*
 * Feeds the vlog list to an EnhancedScroller. In Awake it keeps only the vlogs the player has
 * unlocked, and it does not subscribe to any update signal. The filtered array therefore stays
 * fixed for the life of this component, and every row uses the same 250 height.
 */
using System.Linq;
using EnhancedUI.EnhancedScroller;
using CalvaVan.Common;
using CalvaVan.Common.User;
using CalvaVan.SeldeTra.VideosApp;
using CalvaVan.UI;
using UnityEngine;
using Zenject;

namespace CalvaVan.SeldeTra.VideosApp
{
	public class VlogsListView : MonoBehaviour, IEnhancedScrollerDelegate
	{
		[SerializeField] private EnhancedScroller _enhancedScroller;

		private VlogListItemView.Factory _vlogItemFactory;
		private VlogRepository _vlogRepository;
		private VlogVideo[] _unlockedVlogs;
		private PlayerController _playerController;

		[Inject]
		private void Construct(VlogRepository vlogRepository, VlogListItemView.Factory vlogItemFactory, PlayerController playerController)
		{
			_vlogRepository = vlogRepository;
			_vlogItemFactory = vlogItemFactory;
			_playerController = playerController;
		}

		private void Awake()
		{
			// The unlock filter runs before the delegate is set and data is loaded. Vlogs unlocked
			// later do not appear until this component runs Awake again.
			_unlockedVlogs = _vlogRepository.GetVlogs().Where(video => _playerController.IsItemUnlocked(video)).ToArray();
			_enhancedScroller.Delegate = this;
			_enhancedScroller.ReloadData();
		}

		public int GetNumberOfCells(EnhancedScroller scroller)
		{
			return _unlockedVlogs.Length;
		}

		public float GetCellViewSize(EnhancedScroller scroller, int dataIndex)
		{
			return 250f;
		}

		/// <summary>
		/// Each cell's factory is created from the vlog at dataIndex, so a row created for one vlog
		/// is bound to that vlog for good.
		/// </summary>
		public EnhancedScrollerCellView GetCellView(EnhancedScroller scroller, int dataIndex, int cellIndex)
		{
			var vlog = _unlockedVlogs.ElementAtCycled(dataIndex);
			return scroller.GetRecycledOrNew(vlog, () => _vlogItemFactory.Create(vlog));
		}
	}
}
