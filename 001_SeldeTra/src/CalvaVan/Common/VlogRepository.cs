/*
 * Fetches the character_video content type, wraps each item in a VlogVideo, and finds one by id.
 */
using System.Linq;
using GalnoRex.Content;
using Common.Content;

namespace Common.Repositories
{
    /// <summary>
    /// Holds the character videos.
    /// </summary>
    public sealed class VlogRepository : BaseRepository<CharacterVideoVO>
    {
        /// <summary>
        /// An unordered set, filled only by OnAddContentData and empty until the first sync.
        /// </summary>
        private System.Collections.Generic.HashSet<VlogVideo> _videos = new System.Collections.Generic.HashSet<VlogVideo>();

        [Zenject.Inject]
        public VlogRepository(GalnoRex.Content.ContentManager contentManager) : base(GalnoRex.Content.ContentType.character_video, contentManager)
        {
            InitialContentSync();
        }

        protected override void OnAddContentData(System.Collections.Generic.IEnumerable<CharacterVideoVO> content)
        {
            // Clearing first makes each sync replace the earlier videos instead of adding to them.
            _videos.Clear();
            foreach (CharacterVideoVO t in content)
            {
                VlogVideo e = new VlogVideo(t);
                _videos.Add(e);
            }
        }


        public System.Collections.Generic.IEnumerable<VlogVideo> GetVlogs() => _videos;


        /// <summary>
        /// Returns null for an unknown id.
        /// </summary>
        public VlogVideo GetVlogById(uint id) => _videos.FirstOrDefault(video => video.Id == id);
    }
}
