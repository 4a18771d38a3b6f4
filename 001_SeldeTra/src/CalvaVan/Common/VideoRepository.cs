using System.Linq;
using GalnoRex.Content;
using System.Collections.Generic;

namespace CalvaVan.Common
{
    /// <summary>
    /// Holds the episode videos, which load from the story content type.
    /// </summary>
    public sealed class VideoRepository : BaseRepository<VideoVO>
    {
        private readonly EpisodeVideo.Factory _episodeVideoFactory;

        private readonly System.Collections.Generic.List<EpisodeVideo> _allEpisodes = new System.Collections.Generic.List<EpisodeVideo>();

        [Zenject.Inject]
        public VideoRepository(GalnoRex.Content.ContentManager contentManager, EpisodeVideo.Factory episodeVideoFactory) : base(GalnoRex.Content.ContentType.story, contentManager)
        {
            _episodeVideoFactory = episodeVideoFactory;
            InitialContentSync();
        }


        /// <summary>
        /// Videos are made through the Zenject factory so each one gets its injected dependencies.
        /// </summary>
        protected override void OnAddContentData(IEnumerable<VideoVO> content)
        {
            _allEpisodes.Clear();
            foreach (VideoVO t in content)
            {
                EpisodeVideo e = _episodeVideoFactory.Create(t);
                _allEpisodes.Add(e);
            }
        }


        public System.Collections.Generic.IEnumerable<EpisodeVideo> GetAllEpisodes() => _allEpisodes;


        /// <summary>
        /// Returns null for an unknown id or before the content loads.
        /// </summary>
        public EpisodeVideo GetEpisodeById(uint id) => _allEpisodes.FirstOrDefault(e => e.Id == id);
    }
}
