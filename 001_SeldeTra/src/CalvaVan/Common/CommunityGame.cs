/*
 * Read-only wrapper over a CommunityGameVO. Start and end dates may be null, and the reward lists
 * are the VO's own List instances, so changes to them also change the VO.
 */
using System;
using System.Collections.Generic;
using GalnoRex.Content;

namespace Common.Content
{
    public class CommunityGame : IContentItem
    {
        private readonly CommunityGameVO _vo;

        public CommunityGame(CommunityGameVO vo)
        {
            _vo = vo;
        }

        public uint Id => _vo.id;
        public bool Locked => _vo.locked;
        public DateTimeOffset? StartDate => _vo.startDate;
        public DateTimeOffset? EndDate => _vo.endDate;
        public List<CommunityGameVO.RewardsInfo> RewardsPoints => _vo.rewardsPoints;
        public List<CommunityGameVO.RewardsInfo> RewardsPlays => _vo.rewardsPlays;
    }
}
