/*
 * Read-only wrapper that exposes the fields of an AchievementVO as properties for the IContentItem
 * contract.
 */
using GalnoRex.Content;

namespace Common.Content
{
    public sealed class Achievement
        : IContentItem
    {
        /// <summary>
        /// No Equals or GetHashCode override is declared, so two wrappers around the same value
        /// object count as different objects.
        /// </summary>
        private readonly AchievementVO _vo;

        public Achievement(AchievementVO vo)
        {
            _vo = vo;
        }

        public uint Id
        {
            get { return _vo.id; }
        }

        public bool Locked
        {
            get { return _vo.locked; }
        }

        public string Name
        {
            get { return _vo.name; }
        }

        public string ImageUrl
        {
            get { return _vo.image; }
        }

        public uint SwordId
        {
            get { return _vo.sword_id; }
        }

        public AchievementVO.EarnMethod EarnMethod
        {
            get { return _vo.earn_method;  }
        }
    }
}
