/*
 * Feeds EnhancedScroller with every valid episode, sorted by season and then by episode number.
 * Each row's size depends on whether the player has unlocked that episode. The list reloads on
 * every player update, so sizes and lock states follow unlocks.
 */
using System.Linq;
using Common.Repositories;
using EnhancedUI.EnhancedScroller;
using SeldeTra.VideoPlayerApp;
using CalvaVan.UI;
using UnityEngine;
using Zenject;
using Common.User;
using Common.Content;

namespace SeldeTra.VideosApp {
  public class EpisodesListView : MonoBehaviour, IEnhancedScrollerDelegate
  {
    [SerializeField] private EnhancedScroller _enhancedScroller;

    private VideoRepository _videoRepository;
    private EpisodeVideo[] allEpisodes;
    private EpisodeListItemView.Factory _episodeItemFactory;
    private PlayerController _playerController;
    private PlayerUpdatedSignal _playerUpdatedSignal;

    [Inject]
    private void Construct(VideoRepository videoRepository, EpisodeListItemView.Factory episodeItemFactory, PlayerController playerController,
      PlayerUpdatedSignal playerUpdatedSignal)
    {
      _videoRepository = videoRepository;
      _episodeItemFactory = episodeItemFactory;
      _playerController = playerController;
      _playerUpdatedSignal = playerUpdatedSignal;
    }

    private void Start()
    {
      // The array is filled before the delegate is set, because ReloadData immediately asks for
      // the cell count and sizes.
      allEpisodes = _videoRepository.GetAllEpisodes().Where(video => video.IsValid).OrderBy(c => c.Season).ThenBy(c => c.Episode).ToArray();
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
      // Must match the locked and unlocked sizes in EpisodeListItemView.
      return _playerController.IsItemUnlocked(allEpisodes[dataIndex]) ? 500.0f : 350.0f;
    }

    public EnhancedScrollerCellView GetCellView(EnhancedScroller scroller, int dataIndex, int cellIndex)
    {
      EpisodeVideo video = allEpisodes.ElementAtCycled(dataIndex);
      return scroller.GetRecycledOrNew(video, () => _episodeItemFactory.Create(video));
    }

  }
}
