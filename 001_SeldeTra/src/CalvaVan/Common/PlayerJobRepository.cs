/*
 * Keeps the published jobs as PlayerJob objects, numbers each by its position, and remembers the
 * tutorial job.
 */
using System.Collections.Generic;
using System.Linq;
using GalnoRex.Content;

namespace Common.Repositories
{
    public sealed class PlayerJobRepository : BaseRepository<JobVO>
    {
        private PlayerJob _tutorialJob;

        private readonly System.Collections.Generic.HashSet<PlayerJob> _playerJobs = new System.Collections.Generic.HashSet<PlayerJob>();

        [Zenject.Inject]
        public PlayerJobRepository(GalnoRex.Content.ContentManager contentManager) : base(GalnoRex.Content.ContentType.job, contentManager)
        {
            InitialContentSync();
        }

        public PlayerJob TutorialJob => _tutorialJob;


        protected override void OnAddContentData(IEnumerable<JobVO> content)
        {
            _playerJobs.Clear();
            // Reset on each sync so a tutorial job from earlier content does not survive. It stays
            // null if no job is a tutorial job.
            _tutorialJob = null;
            int i = 0;
            foreach (JobVO vo in content)
            {
                // The index follows delivery order from 0, so the third job delivered gets 2.
                PlayerJob job = new PlayerJob(vo, i++);
                _playerJobs.Add(job);
                if (job.IsTutorialJob)
                {
                    // If several jobs are tutorial jobs, the last one delivered wins.
                    _tutorialJob = job;
                }
            }
        }


        public System.Collections.Generic.IEnumerable<PlayerJob> GetAllPlayerJobs() => _playerJobs;


        public PlayerJob GetPlayerJobById(uint id) => _playerJobs.FirstOrDefault(j => j.Id == id);
    }
}
