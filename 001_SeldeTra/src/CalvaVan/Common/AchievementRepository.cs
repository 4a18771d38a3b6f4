/*
 * Keeps an in-memory set of Achievement wrappers built from achievement content. The constructor
 * binds the base repository to that content type and then calls InitialContentSync.
 * OnAddContentData turns each value object into an Achievement, and GetAllAchievements hands back
 * the set itself.
 */
using System.Collections.Generic;
using GalnoRex.Content;
using Common.Content;
using Zenject;

namespace Common.Repositories
{
    public class AchievementRepository : BaseRepository<AchievementVO>
    {
        private HashSet<Achievement> _achievements = new HashSet<Achievement>();

        [Inject]
        public AchievementRepository(ContentManager contentManager) :
            base(ContentType.achievement, contentManager)
        {
            InitialContentSync();
        }

        protected override void OnAddContentData(IEnumerable<AchievementVO> content)
        {
            // Clearing first makes each call replace the earlier achievements instead of adding to
            // them.
            _achievements.Clear();

            foreach (var achievementVO in content)
            {
                _achievements.Add(new Achievement(achievementVO));
            }
        }

        public IEnumerable<Achievement> GetAllAchievements()
        {
            return _achievements;
        }
    }
}
