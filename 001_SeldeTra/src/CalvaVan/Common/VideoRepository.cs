/*
 * Keeps the published videos of the story content type as EpisodeVideo objects in delivery order,
 * and finds one by id.
 */
using System.Linq;
using GalnoRex.Content;
using Common.Content;
using System.Collections.Generic;

namespace Common.Repositories
{
    public sealed class VideoRepository : BaseRepository<VideoVO>
    {
        /// <summary>
        /// The reference is readonly, so each sync refills this one list instead of replacing it.
        /// </summary>
        private readonly System.Collections.Generic.List<EpisodeVideo> _allEpisodes = new System.Collections.Generic.List<EpisodeVideo>();

        [Zenject.Inject]
        public VideoRepository(GalnoRex.Content.ContentManager contentManager) : base(GalnoRex.Content.ContentType.story, contentManager)
        {
            InitialContentSync();
        }


        protected override void OnAddContentData(IEnumerable<VideoVO> content)
        {
            // Clearing first makes each sync replace the earlier episodes.
            _allEpisodes.Clear();
            foreach (VideoVO t in content)
            {
                EpisodeVideo e = new EpisodeVideo(t);
                _allEpisodes.Add(e);
            }
        }


        public System.Collections.Generic.IEnumerable<EpisodeVideo> GetAllEpisodes() => _allEpisodes;


        /// <summary>
        /// Returns null when no episode has this id.
        /// </summary>
        public EpisodeVideo GetEpisodeById(uint id) => _allEpisodes.FirstOrDefault(e => e.Id == id);
    }
}
