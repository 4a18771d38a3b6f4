/*
 * Wraps a TrophyVO as a content item and exposes its fields read-only through properties. It also
 * holds a Progress value of its own, which changes only through SetProgress.
 */
using System.Collections.Generic;
using GalnoRex.Content;

namespace Common.Content
{
    public class Trophy : IContentItem
    {
        private readonly TrophyVO _vo;

        public Trophy(TrophyVO vo)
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
            get { return _vo.name;}
        }
        public string Description
        {
            get { return _vo.description;}
        }
        public string UnlockHint
        {
            get { return _vo.unlock_hint; }
        }
        public string ImageUrl
        {
            get { return _vo.image;}
        }
        /// <summary>
        /// Starts at 0 and is not taken from the VO; callers store a computed value through
        /// SetProgress.
        /// </summary>
        public float Progress { get; private set; }

        /// <summary>
        /// Selects the rule TrophyCondition uses to measure progress. Count, Level and the id and
        /// tag lists supply that rule's targets.
        /// </summary>
        public ContentItem.TrophyType Condition
        {
            get { return _vo.type; }
        }
        public int Count
        {
            get { return _vo.count; }
        }
        public int Level
        {
            get { return _vo.level; }
        }
        public List<uint> Swords
        {
            get { return _vo.swords; }
        }
        public List<uint> Characters
        {
            get { return _vo.characters; }
        }
        public List<uint> MapLocations
        {
            get { return _vo.mapLocations; }
        }
        public List<string> Tags
        {
            get { return _vo.tags; }
        }

        public void SetProgress(float progress)
        {
            Progress = progress;
        }
    }
}
