/*
 * Builds the visible list of adventure job cards under a parent transform, rebuilding it from
 * scratch at Start and whenever a job-completed signal fires while enabled. No jobs are listed
 * until the tutorial job is completed. At most five jobs are picked, sorted so the active job
 * comes first, then jobs not yet completed by their sort index, and completed jobs last.
 */
using System.Linq;
using Common.Content;
using Common.Repositories;
using Common.Signals;
using SeldeTra.Tutorial;
using UnityEngine;
using Zenject;

namespace SeldeTra.ForHireApp
{
    public class AdventureJobListView : MonoBehaviour
    {
        [SerializeField] private Transform _adventureJobsParent;
        
        private readonly int _maxListItemAmount = 5;

        private AdventureJobRepository _adventureJobRepository;
        private AdventureJobItemController.Factory _adventureJobFactory;
        private AdventureJobController _adventureJobController;

        private TutorialController _tutorialController;
        private AdventureJobCompletedSignal _adventureJobCompletedSignal;

        [Inject]
        // ReSharper disable once UnusedMember.Local
        private void Construct(TutorialController tutorialController, AdventureJobRepository adventureJobRepository,
            AdventureJobController adventureJobController,
            AdventureJobItemController.Factory adventureJobFactory,
            AdventureJobCompletedSignal adventureJobCompletedSignal)
        {
            _tutorialController = tutorialController;
            _adventureJobRepository = adventureJobRepository;
            _adventureJobFactory = adventureJobFactory;
            _adventureJobController = adventureJobController;
            _adventureJobCompletedSignal = adventureJobCompletedSignal;
        }

        private void Start()
        {
            UpdateJobList();
        }

        private void OnEnable()
        {
            // Subscribed only while enabled, so completions fired while disabled do not rebuild
            // the list.
            _adventureJobCompletedSignal.Event += HandleAdventureJobCompleted;
        }

        private void OnDisable()
        {
            _adventureJobCompletedSignal.Event -= HandleAdventureJobCompleted;
        }

        private void HandleAdventureJobCompleted(uint id)
        {
            UpdateJobList();
        }

        private void UpdateJobList()
        {
            // All existing cards are destroyed before new ones are created through the factory.
            _adventureJobsParent.DestroyAllChildren();

            var adventureJobs = _tutorialController.HasCompletedTutorialJob ? SelectJobs() : Enumerable.Empty<AdventureJob>();

            foreach (AdventureJob adventureJob in adventureJobs)
            {
                AdventureJobItemController adventureJobView = _adventureJobFactory.Create(adventureJob);
                adventureJobView.transform.SetParent(_adventureJobsParent, false);
            }
        }
        
        private System.Collections.Generic.IEnumerable<AdventureJob> SelectJobs()
        {
            // Sort keys in order: active first (true ranks above false when descending); then
            // SortIndex, with completed jobs pushed to int.MaxValue; then earlier
            // SessionCompleteTime; then SortFudge. Example: an active job at index 9 comes before
            // an idle one at index 1, and a completed job at index 0 comes after both.
            return _adventureJobRepository.GetAllAdventureJobs()
                .OrderByDescending(j => _adventureJobController.IsJobActive(j))
                .ThenBy(j => _adventureJobController.IsJobCompleted(j) ? int.MaxValue : j.SortIndex)
                .ThenBy(j => j.SessionCompleteTime)
                .ThenBy(j => j.SortFudge)
                .Take(_maxListItemAmount);
        }
    }
}
