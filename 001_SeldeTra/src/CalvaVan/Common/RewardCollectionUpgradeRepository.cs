/*
 * Keeps the published reward collection upgrades and exposes them all. Unlike its sibling
 * repositories, it offers no lookup by id.
 */
using System.Collections.Generic;
using GalnoRex.Content;
using Common.Content;

namespace Common.Repositories
{
    public sealed class RewardCollectionUpgradeRepository : BaseRepository<RewardCollectionUpgradeVO>
    {
        /// <summary>
        /// Filled only by OnAddContentData and empty until the first sync completes.
        /// </summary>
        private System.Collections.Generic.HashSet<RewardCollectionUpgrade> _sprays = new System.Collections.Generic.HashSet<RewardCollectionUpgrade>();

        [Zenject.Inject]
        public RewardCollectionUpgradeRepository(GalnoRex.Content.ContentManager contentManager) : base(GalnoRex.Content.ContentType.reward_collection_upgrade, contentManager)
        {
            InitialContentSync();
        }


        /// <summary>
        /// Returns the stored set itself, not a copy.
        /// </summary>
        public IEnumerable<RewardCollectionUpgrade> GetAllRewardCollectionsUpgrades() => _sprays;

        protected override void OnAddContentData(System.Collections.Generic.IEnumerable<RewardCollectionUpgradeVO> content)
        {
            // Clearing first makes each sync replace the earlier upgrades.
            _sprays.Clear();
            foreach (RewardCollectionUpgradeVO vo in content)
            {
                _sprays.Add(new RewardCollectionUpgrade(vo));
            }
        }
    }
}
