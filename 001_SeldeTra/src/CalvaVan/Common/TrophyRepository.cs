/*
 * Keeps the published trophies as Trophy objects and exposes the whole set.
 */
using System.Collections.Generic;
using GalnoRex.Content;
using Common.Content;

namespace Common.Repositories
{
    public sealed class TrophyRepository : BaseRepository<TrophyVO>
    {
        private System.Collections.Generic.HashSet<Trophy> _trophies = new System.Collections.Generic.HashSet<Trophy>();

        [Zenject.Inject]
        public TrophyRepository(GalnoRex.Content.ContentManager contentManager) : base(GalnoRex.Content.ContentType.trophy, contentManager)
        {
            InitialContentSync();
        }

        protected override void OnAddContentData(System.Collections.Generic.IEnumerable<TrophyVO> content)
        {
            // Clearing first makes each sync replace the earlier trophies instead of adding to
            // them.
            _trophies.Clear();
            foreach (TrophyVO t in content)
            {
                _trophies.Add(new Trophy(t));
            }
        }


        /// <summary>
        /// Returns the stored set itself, not a copy, so it is empty until the first sync fills it.
        /// </summary>
        public System.Collections.Generic.IEnumerable<Trophy> GetAllTrophies() => _trophies;
    }
}
