/*
 * Feeds the episode list to an EnhancedScroller. In Start it takes every valid episode from the
 * repository and sorts them by season, then episode. It answers the scroller's count, size and
 * cell requests from that array, and reloads whenever PlayerUpdatedSignal fires, so row heights
 * follow the player's unlock state.
 */
using System.Linq;
using EnhancedUI.EnhancedScroller;
using CalvaVan.Common;
using CalvaVan.Common.User;
using CalvaVan.SeldeTra.VideosApp;
using CalvaVan.UI;
using UnityEngine;
using Zenject;
using CalvaVan.Common.Signals;

namespace CalvaVan.SeldeTra.VideosApp
{
	public class EpisodesListView : MonoBehaviour, IEnhancedScrollerDelegate
	{
		[SerializeField] private EnhancedScroller _enhancedScroller;
		
		private VideoRepository _videoRepository;
		private EpisodeVideo[] allEpisodes;
		private EpisodeListItemView.Factory _episodeItemFactory;
		private PlayerController _playerController;
		private PlayerUpdatedSignal _playerUpdatedSignal;

		[Inject]
		private void Construct(VideoRepository videoRepository, EpisodeListItemView.Factory episodeItemFactory, PlayerController playerController, PlayerUpdatedSignal playerUpdatedSignal)
		{
			_videoRepository = videoRepository;
			_episodeItemFactory = episodeItemFactory;
			_playerController = playerController;
			_playerUpdatedSignal = playerUpdatedSignal;
		}

		private void Start()
		{
			// The array is built once. Later reloads change only sizes and cell contents, not
			// which episodes appear or their order.
			allEpisodes = _videoRepository.GetAllEpisodes()
				.Where(video => video.IsValid)
				.OrderBy(c => c.Season)
				.ThenBy(c => c.Episode)
				.ToArray();
			// The delegate must be set before ReloadData, because ReloadData calls back into
			// GetNumberOfCells and the other delegate methods.
			_enhancedScroller.Delegate = this;
			_enhancedScroller.ReloadData();

			_playerUpdatedSignal.Event += UpdateContent;
		}

		private void OnDestroy()
		{
			_playerUpdatedSignal.Event -= UpdateContent;
		}

		private void UpdateContent()
		{
			_enhancedScroller.ReloadData();
		}

		public int GetNumberOfCells(EnhancedScroller scroller)
		{
			return allEpisodes.Length;
		}

		public float GetCellViewSize(EnhancedScroller scroller, int dataIndex)
		{
			// These values must match the locked and unlocked sizes in EpisodeListItemView, or the
			// scroller's spacing and the row's own height will disagree.
			return _playerController.IsItemUnlocked(allEpisodes[dataIndex]) ? 500f : 350f;
		}

		public EnhancedScrollerCellView GetCellView(EnhancedScroller scroller, int dataIndex, int cellIndex)
		{
			var video = allEpisodes.ElementAtCycled(dataIndex);
			return scroller.GetRecycledOrNew(video, () => _episodeItemFactory.Create(video));
		}
	}
}
