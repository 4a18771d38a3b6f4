/*
 * Picks, from the video repository's episodes, those the character lists in RelatedVideos and lays
 * them out as cells under the content transform, replacing the previous list on each GenerateList
 * call.
 */
using System.Linq;
using Common.Content;
using Common.Repositories;
using SeldeTra.VideosApp;
using UnityEngine;
using Zenject;

namespace SeldeTra.ContactsApp
{
    /// <summary>
    /// The character's episodes (its related stories) as episode cells, in season and episode order.
    /// </summary>
    public class EpisodeDetailListView : MonoBehaviour
    {
        [SerializeField] private Transform _content;

        private VideoRepository _videoRepository;
        private EpisodeListItemView.Factory _episodeItemFactory;

        [Inject]
        private void Construct(VideoRepository videoRepository, EpisodeListItemView.Factory episodeItemFactory)
        {
            _videoRepository = videoRepository;
            _episodeItemFactory = episodeItemFactory;
        }

        public void GenerateList(Character character)
        {
            _content.DestroyAllChildren();
            // Invalid episodes, and ids with no matching episode, are dropped, and the order of
            // RelatedVideos plays no part. Example: S2E1, S1E3, S1E1 come out as S1E1, S1E3, S2E1.
            var episodes = _videoRepository.GetAllEpisodes()
                .Where(video => video.IsValid && character.RelatedVideos.Contains(video.Id))
                .OrderBy(video => video.Season).ThenBy(video => video.Episode);
            foreach (var episode in episodes)
            {
                _episodeItemFactory.Create(episode).transform.SetParent(_content, false);
            }
        }
    }
}
