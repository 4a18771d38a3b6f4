/*
 * Keeps the published daily rewards and looks one up by id.
 */
using System.Linq;
using GalnoRex.Content;
using Common.Content;

namespace Common.Repositories
{
    public sealed class DailyRewardRepository : BaseRepository<DailyRewardVO>
    {
        private System.Collections.Generic.HashSet<DailyReward> _rewards = new System.Collections.Generic.HashSet<DailyReward>();


        [Zenject.Inject]
        public DailyRewardRepository(GalnoRex.Content.ContentManager contentManager) : base(GalnoRex.Content.ContentType.daily_reward, contentManager)
        {
            InitialContentSync();
        }

        protected override void OnAddContentData(System.Collections.Generic.IEnumerable<DailyRewardVO> content)
        {
            // Each sync replaces the earlier rewards.
            _rewards.Clear();
            foreach (DailyRewardVO t in content)
            {
                _rewards.Add(new DailyReward(t));
            }
        }


        /// <summary>
        /// An id of 0 returns whichever reward the set enumerates first, and throws
        /// InvalidOperationException if there are none. Any other id returns its match or null.
        /// </summary>
        public DailyReward GetDailyReward(uint id) => id == 0 ? _rewards.First() : _rewards.FirstOrDefault(d => d.Id == id);
    }
}
