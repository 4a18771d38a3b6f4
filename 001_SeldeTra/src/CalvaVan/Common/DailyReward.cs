/*
 * Read-only wrapper over a DailyRewardVO that exposes its id, locked flag and reward slots, the
 * last being the VO's own list instance.
 */
using System.Collections.Generic;
using GalnoRex.Content;

namespace Common.Content
{
    public class DailyReward : IContentItem
    {
        private readonly DailyRewardVO _vo;

        public DailyReward(DailyRewardVO vo)
        {
            _vo = vo;
        }
        
        public uint Id => _vo.id;
        public bool Locked => _vo.locked;
        public List<DailyRewardVO.Slot> Slots => _vo.slots;
    }
}
