/*
 * Builds the list of adventure job items under a parent transform, and rebuilds it at Start and
 * whenever an adventure-job-completed signal fires. The list stays empty until the tutorial
 * controller reports the tutorial job as completed. After that, jobs come from the repository and
 * are ranked: active first, then by sort index with completed jobs pushed last, then by session
 * completion time and a fudge value. Only the first five are kept. Each kept job becomes an item
 * through the injected factory and is parented under the list transform.
 */
using System.Collections.Generic;
using System.Linq;
using SeldeTra.Tutorial;
using CalvaVan.Common;
using CalvaVan.Common.Signals;
using CalvaVan.SeldeTra.ForHireApp;
using UnityEngine;
using Zenject;

public class AdventureJobListView : MonoBehaviour
{
    [SerializeField]
    private Transform _adventureJobsParent;

    private AdventureJobRepository _adventureJobRepository;
    private AdventureJobItemController.Factory _adventureJobFactory;
    private AdventureJobController _adventureJobController;
    private TutorialController _tutorialController;
    private AdventureJobCompletedSignal _adventureJobCompletedSignal;

    /// <summary>
    /// Cap on shown items; Take in SelectJobs stops after this many jobs.
    /// </summary>
    private readonly int _maxListItemAmount = 5;

    [Inject]
    private void Construct(TutorialController tutorialController,
        AdventureJobRepository adventureJobRepository,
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
        // Subscribing here and unsubscribing in OnDisable means a disabled list does not rebuild
        // on completions.
        _adventureJobCompletedSignal.Event += HandleAdventureJobCompleted;
    }

    private void OnDisable()
    {
        _adventureJobCompletedSignal.Event -= HandleAdventureJobCompleted;
    }

    /// <summary>
    /// The completed job's id is ignored; any completion rebuilds the whole list.
    /// </summary>
    private void HandleAdventureJobCompleted(uint id)
    {
        UpdateJobList();
    }

    private void UpdateJobList()
    {
        // Old items are removed before new ones are added, so repeated rebuilds do not stack
        // duplicates.
        _adventureJobsParent.DestroyAllChildren();
        
        // An empty sequence leaves the parent with no children, which clears the list before the
        // tutorial job is done.
        IEnumerable<AdventureJob> selectedJobs = _tutorialController.HasCompletedTutorialJob ? SelectJobs() : Enumerable.Empty<AdventureJob>();
        
        foreach (var job in selectedJobs)
        {
            var jobItem = _adventureJobFactory.Create(job);
            // Passing false keeps the item's local position, rotation and scale relative to the
            // new parent.
            jobItem.transform.SetParent(_adventureJobsParent, false);
        }
    }

    private IEnumerable<AdventureJob> SelectJobs()
    {
        // LINQ is deferred, so the active and completed checks run when UpdateJobList enumerates
        // the result. OrderByDescending on a bool puts active jobs first. Example: A active with
        // index 3, B idle with index 1, C completed with index 0 sort as A, B, C, because C's key
        // becomes int.MaxValue.
        return _adventureJobRepository.GetAllAdventureJobs()
                                      .OrderByDescending(j => _adventureJobController.IsJobActive(j))
                                      .ThenBy(j => _adventureJobController.IsJobCompleted(j) ? int.MaxValue : j.SortIndex)
                                      .ThenBy(j => j.SessionCompleteTime)
                                      .ThenBy(j => j.SortFudge)
                                      .Take(_maxListItemAmount);
    }
}
