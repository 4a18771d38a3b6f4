/*
 * Keeps the published reward collections and finds one by id, wrapping each item in a
 * RewardCollection.
 */
using System.Collections.Generic;
using System.Linq;
using GalnoRex.Content;
using Common.Content;

namespace Common.Repositories
{
    public sealed class RewardCollectionRepository : BaseRepository<RewardCollectionVO>
    {
        /// <summary>
        /// Only OnAddContentData writes this set. Both getters read it as it stands, so before the
        /// first sync they see it empty.
        /// </summary>
        private System.Collections.Generic.HashSet<RewardCollection> _chests = new System.Collections.Generic.HashSet<RewardCollection>();

        [Zenject.Inject]
        public RewardCollectionRepository(GalnoRex.Content.ContentManager contentManager) : base(GalnoRex.Content.ContentType.reward_collection, contentManager)
        {
            InitialContentSync();
        }


        /// <summary>
        /// Returns the stored set, not a copy.
        /// </summary>
        public IEnumerable<RewardCollection> GetAllRewardCollections() => _chests;

        /// <summary>
        /// Returns null when no collection has the id.
        /// </summary>
        public RewardCollection GetRewardCollectionWithId(uint id) => _chests.FirstOrDefault(c => c.Id == id);

        /// <summary>
        /// The set is cleared first, so a repeat sync replaces the entries from earlier syncs.
        /// </summary>
        protected override void OnAddContentData(System.Collections.Generic.IEnumerable<RewardCollectionVO> content)
        {
            _chests.Clear();
            foreach (RewardCollectionVO vo in content)
            {
                _chests.Add(new RewardCollection(vo));
            }
        }
    }
}
