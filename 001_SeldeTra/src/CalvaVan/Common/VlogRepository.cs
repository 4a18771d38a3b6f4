using System.Linq;
using GalnoRex.Content;

namespace CalvaVan.Common
{
    /// <summary>
    /// Holds the character videos, which are made through the injected factory.
    /// </summary>
    public sealed class VlogRepository : BaseRepository<CharacterVideoVO>
    {
        private readonly VlogVideo.Factory _vlogFactory;

        private System.Collections.Generic.HashSet<VlogVideo> _videos = new System.Collections.Generic.HashSet<VlogVideo>();

        [Zenject.Inject]
        public VlogRepository(VlogVideo.Factory vlogFactory, GalnoRex.Content.ContentManager contentManager) : base(GalnoRex.Content.ContentType.character_video, contentManager)
        {
            _vlogFactory = vlogFactory;
            InitialContentSync();
        }

        protected override void OnAddContentData(System.Collections.Generic.IEnumerable<CharacterVideoVO> content)
        {
            _videos.Clear();
            foreach (CharacterVideoVO t in content)
            {
                VlogVideo e = _vlogFactory.Create(t);
                _videos.Add(e);
            }
        }


        public System.Collections.Generic.IEnumerable<VlogVideo> GetVlogs() => _videos;


        /// <summary>
        /// Returns null for an unknown id or before the content loads.
        /// </summary>
        public VlogVideo GetVlogById(uint id) => _videos.FirstOrDefault(video => video.Id == id);
    }
}
