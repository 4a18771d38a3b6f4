/*
 * Wraps time_game content as AdventureJob objects held in a set, giving each one its position in
 * the delivered sequence. The constructor binds the base to that content type and calls
 * InitialContentSync. Consumers read the whole set or look up a single job by id.
 */
using System.Collections.Generic;
using System.Linq;
using GalnoRex.Content;
using Common.Content;
using Zenject;

namespace Common.Repositories
{
    /// <summary>
    /// Handles the data and connects to the content manager.
    /// Provides ways of retriving the data for consumer classes.
    /// </summary>
    public sealed class AdventureJobRepository : BaseRepository<TimeGameVO>
    {
        private HashSet<AdventureJob> _adventureJobs = new HashSet<AdventureJob>();

        [Inject]
        public AdventureJobRepository(ContentManager contentManager) :
            base(ContentType.time_game, contentManager)
        {
            InitialContentSync();
        }

        public IEnumerable<AdventureJob> GetAllAdventureJobs()
        {
            return _adventureJobs;
        }

        public AdventureJob GetAdventureJobById(uint id)
        {
            // Linear scan that returns the type's default value when no job has that id.
            return _adventureJobs.FirstOrDefault(j => j.Id == id);
        }

        protected override void OnAddContentData(IEnumerable<TimeGameVO> content)
        {
            // The counter starts at zero on each call and increments after each use, so the first
            // job gets 0, the second 1, and so on.
            int ordering = 0;

            foreach (var timegameVO in content)
            {
                _adventureJobs.Add(new AdventureJob(timegameVO, ordering++));
            }
        }
    }
}
