/*
 * Holds AcrEpisode wrappers built from episode content. After the constructor's
 * InitialContentSync, each OnAddContentData call rebuilds them from scratch. Callers get the full
 * set or look up an episode by id or by its AcrCode string.
 */
using System.Collections.Generic;
using System.Linq;
using GalnoRex.Content;
using Common.Content;

namespace Common.Repositories
{
    public sealed class AcrEpisodeRepository : BaseRepository<AcrEpisodeVO>
    {
        private HashSet<AcrEpisode> _episodes = new HashSet<AcrEpisode>();

        [Zenject.Inject]
        public AcrEpisodeRepository(ContentManager contentManager) :
            base(ContentType.episode, contentManager)
        {
            InitialContentSync();
        }

        protected override void OnAddContentData(IEnumerable<AcrEpisodeVO> content)
        {
            _episodes.Clear();

            foreach (var acrObject in content)
            {
                _episodes.Add(new AcrEpisode(acrObject));
            }
        }

        public IEnumerable<AcrEpisode> GetList()
        {
            return _episodes;
        }

        public AcrEpisode GetEpisodeById(uint id)
        {
            return _episodes.FirstOrDefault(vo => vo.Id == id);
        }

        /// <summary>
        /// This lookup and GetEpisodeFromAcrCode are linear scans that compare AcrCode with ordinal
        /// string equality, so matching is case-sensitive.
        /// </summary>
        public bool HasEpisodeWithAcrCode(string acrCode)
        {
            return _episodes.Any(vo => vo.AcrCode == acrCode);
        }

        public AcrEpisode GetEpisodeFromAcrCode(string acrCode)
        {
            return _episodes.FirstOrDefault(vo => vo.AcrCode == acrCode);
        }
    }
}
