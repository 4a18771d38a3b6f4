/*
 * Keeps the player's job progress in step with what they do in the app. The constructor subscribes
 * one handler to each of seven content signals, and Dispose removes the same seven, so the two
 * lists must change together. Each handler passes a task type and a match test to
 * CheckStepCompletion. That method joins the player's active jobs with the repository's jobs and
 * asks the backend to complete the current task wherever the type and test fit. The query methods
 * read the same active-job state to report the current job, task and map items, and which app
 * settings belong to the current step.
 */
using System.Linq;
using GalnoRex;
using GalnoRex.Content;
using GalnoRex.MeResponseVO.State.Jobs;
using CalvaVan.Common;
using CalvaVan.Common.Signals;
using CalvaVan.Common.User;
using RSG;
using UnityEngine;
using Zenject;
using MapLocation = CalvaVan.Common.MapLocation;

namespace CalvaVan.SeldeTra.ForHireApp
{
    public sealed class PlayerJobController : System.IDisposable, Zenject.IInitializable
    {
        private readonly BackendService _backendService;
        private readonly PlayerController _playerController;
        private readonly PlayerJobRepository _playerJobRepository;
        private readonly AllSeldeTra _allSeldeTra;
        private readonly PlayerJobsUpdatedSignal.Trigger _playerJobsUpdatedTrigger;
        private readonly SwordDetailsViewedSignal _swordDetailsViewed;
        private readonly CharacterDetailsViewedSignal _characterDetailsViewed;
        private readonly MapLocationDetailsViewedSignal _mapDetailsViewed;
        private readonly MapLocationItemFoundSignal _mapItemFound;
        private readonly VlogVideoViewedSignal _vlogViewed;
        private readonly EpisodeVideoViewedSignal _episodeViewed;
        private readonly MapLocationExploredSignal _mapLocationExplored;

        public PlayerJobController(
            BackendService backendService,
            PlayerController playerController,
            PlayerJobRepository playerJobRepository,
            AllSeldeTra allSeldeTra,
            PlayerJobsUpdatedSignal.Trigger playerJobsUpdatedTrigger,
            SwordDetailsViewedSignal swordDetailsViewed,
            CharacterDetailsViewedSignal characterDetailsViewed,
            MapLocationDetailsViewedSignal mapDetailsViewed,
            MapLocationItemFoundSignal mapItemFound,
            MapLocationExploredSignal mapLocationExplored,
            VlogVideoViewedSignal vlogViewed,
            EpisodeVideoViewedSignal episodeViewed)
        {
            _backendService = backendService;
            _playerController = playerController;
            _playerJobRepository = playerJobRepository;
            _allSeldeTra = allSeldeTra;
            _playerJobsUpdatedTrigger = playerJobsUpdatedTrigger;
            _swordDetailsViewed = swordDetailsViewed;
            _characterDetailsViewed = characterDetailsViewed;
            _mapDetailsViewed = mapDetailsViewed;
            _mapItemFound = mapItemFound;
            _vlogViewed = vlogViewed;
            _episodeViewed = episodeViewed;
            _mapLocationExplored = mapLocationExplored;

            // Subscribing here rather than in Initialize makes the handlers live as soon as the
            // container builds the object; each += must have a matching -= in Dispose.
            swordDetailsViewed.Event += HandleSwordDetailsViewed;
            characterDetailsViewed.Event += HandleCharacterDetailsViewed;
            mapDetailsViewed.Event += HandleMapDetailsViewed;
            mapItemFound.Event += HandleMapItemFound;
            vlogViewed.Event += HandleVlogViewed;
            episodeViewed.Event += HandleEpisodeViewed;
            mapLocationExplored.Event += HandleMapLocationExplored;
        }

        /// <summary>
        /// Empty because all wiring happens in the constructor; it exists to satisfy the Zenject
        /// initializable interface.
        /// </summary>
        public void Initialize()
        {
        }

        public void Dispose()
        {
            _swordDetailsViewed.Event -= HandleSwordDetailsViewed;
            _characterDetailsViewed.Event -= HandleCharacterDetailsViewed;
            _mapDetailsViewed.Event -= HandleMapDetailsViewed;
            _mapItemFound.Event -= HandleMapItemFound;
            _vlogViewed.Event -= HandleVlogViewed;
            _episodeViewed.Event -= HandleEpisodeViewed;
            _mapLocationExplored.Event -= HandleMapLocationExplored;
        }

        public IPromise StartJob(PlayerJob job)
        {
            // The backend result is discarded, and unlike CompleteJob no update signal is fired
            // here.
            return _backendService.JobStart(job.Id).Then(r => Promise.Resolved());
        }

        public IPromise StopJob(PlayerJob job)
        {
            return _backendService.JobStop(job.Id).Then(r => Promise.Resolved());
        }

        public IPromise CompleteJob(PlayerJob job)
        {
            return _backendService.JobComplete(job.Id).Then(r =>
            {
                // Runs only after the backend call resolves, so a failed completion leaves
                // SessionCompleteTime and the update listeners untouched.
                job.SessionCompleteTime = Time.time;
                _playerJobsUpdatedTrigger.Fire();
                return Promise.Resolved();
            });
        }

        public bool IsJobActive(PlayerJob job)
        {
            return _playerController.GetActiveJobs().Any(j => j.id == job.Id);
        }

        public bool IsAnyJobActive()
        {
            return _playerController.GetActiveJobs().Any();
        }

        public bool IsJobCompleted(PlayerJob job)
        {
            // Completed jobs are held as bare ids, so this compares ids directly instead of
            // reading an id field.
            return _playerController.GetCompletedJobs().Any(j => j == job.Id);
        }

        public PlayerJob GetActiveJob()
        {
            // Only the first active job is considered; GetActiveTask and GetActiveSeldeTraSettings
            // below follow the same pattern and also ignore any others.
            var jobState = _playerController.GetActiveJobs().FirstOrDefault();
            if (jobState == null)
            {
                return null;
            }

            return _playerJobRepository.GetPlayerJobById(jobState.id);
        }

        public JobVO.Task GetActiveTask()
        {
            var jobState = _playerController.GetActiveJobs().FirstOrDefault();
            if (jobState == null)
            {
                return null;
            }

            var job = _playerJobRepository.GetPlayerJobById(jobState.id);
            if (job == null)
            {
                return null;
            }

            // nr is used as the index of the current task. Once it reaches the task count, for
            // example nr 3 on a three-task job, all tasks are done and there is no current task.
            if (jobState.nr >= job.TotalTasks)
            {
                return null;
            }

            return job.Tasks[jobState.nr];
        }

        public ActiveJob GetJobState(PlayerJob job)
        {
            // Yields null when the job is not among the active ones.
            return _playerController.GetActiveJobs().FirstOrDefault(j => j.id == job.Id);
        }

        public IPromise StopAllActiveJobs()
        {
            // Stops are sent for every active job at once, and the combined promise resolves when
            // all of them do; a single rejection rejects the whole.
            return Promise<EventsResponseVO>.All(_playerController.GetActiveJobs().Select(job => _backendService.JobStop(job.id))).Then(e => Promise.Resolved());
        }

        public System.Collections.Generic.IEnumerable<uint> GetActiveMapItemIds()
        {
            // Inner join, so active jobs with no matching repository job are dropped. The Count
            // check skips jobs whose nr is past the last task, so indexing never goes out of
            // range.
            return _playerController.GetActiveJobs().Join(
                _playerJobRepository.GetAllPlayerJobs(),
                a => a.id,
                j => j.Id,
                (a, j) => new { Task = a.nr, Job = j })
                .Where(d => d.Task < d.Job.Tasks.Count && d.Job.Tasks[d.Task].type == JobVO.JobTaskType.find_map_location_item)
                .Select(d => d.Job.Tasks[d.Task].content_item_id);
        }

        /// <summary>
        /// Same query as GetActiveMapItemIds, but returns the whole first matching task, or null
        /// when no active job is on a find-item step.
        /// </summary>
        public JobVO.Task GetActiveMapItemTask()
        {
            return _playerController.GetActiveJobs().Join(
                _playerJobRepository.GetAllPlayerJobs(),
                a => a.id,
                j => j.Id,
                (a, j) => new { Task = a.nr, Job = j })
                .Where(d => d.Task < d.Job.Tasks.Count && d.Job.Tasks[d.Task].type == JobVO.JobTaskType.find_map_location_item)
                .Select(d => d.Job.Tasks[d.Task])
                .FirstOrDefault();
        }

        /// <summary>
        /// Falls back to the ForHireApp settings when there is no active job, its job is unknown,
        /// or all its tasks are done. Example: an active job at task index 1 whose task is
        /// watch_vlog returns the VideosApp settings.
        /// </summary>
        public SeldeTraSettings GetActiveSeldeTraSettings()
        {
            var jobState = _playerController.GetActiveJobs().FirstOrDefault();
            if (jobState == null)
            {
                return _allSeldeTra.ForHireApp;
            }

            var job = _playerJobRepository.GetPlayerJobById(jobState.id);
            if (job == null)
            {
                return _allSeldeTra.ForHireApp;
            }

            if (jobState.nr >= job.TotalTasks)
            {
                return _allSeldeTra.ForHireApp;
            }

            switch (job.Tasks[jobState.nr].type)
            {
                case JobVO.JobTaskType.view_sword:
                    return _allSeldeTra.SwordCollectionApp;
                case JobVO.JobTaskType.read_character_bio:
                    return _allSeldeTra.ContactsApp;
                case JobVO.JobTaskType.visit_map_location:
                case JobVO.JobTaskType.explore_map_location:
                case JobVO.JobTaskType.find_map_location_item:
                    return _allSeldeTra.MapsApp;
                case JobVO.JobTaskType.watch_vlog:
                case JobVO.JobTaskType.watch_cyoa:
                    return _allSeldeTra.VideosApp;
            }

            // Reached only for task types not listed above; it still returns ForHireApp after
            // logging.
            Debug.LogWarning("Couldn't find :" + job.Tasks[jobState.nr].type);
            return _allSeldeTra.ForHireApp;
        }

        public string GetTaskLabel(JobVO.Task task)
        {
            switch (task.type)
            {
                case JobVO.JobTaskType.view_sword: return "View";
                case JobVO.JobTaskType.read_character_bio: return "Read";
                case JobVO.JobTaskType.visit_map_location: return "Go to";
                case JobVO.JobTaskType.explore_map_location: return "Go to";
                case JobVO.JobTaskType.find_map_location_item: return "Find";
                case JobVO.JobTaskType.watch_vlog: return "Watch";
                case JobVO.JobTaskType.watch_cyoa: return "Watch";
            }

            // Default for any task type without its own case.
            return "Go to";
        }

        private void HandleSwordDetailsViewed(Sword sword)
        {
            // Matches by content item id; the two map-location handlers below match by map
            // location id instead.
            CheckStepCompletion(JobVO.JobTaskType.view_sword, task => task.content_item_id == sword.Id);
        }

        private void HandleCharacterDetailsViewed(Character character)
        {
            CheckStepCompletion(JobVO.JobTaskType.read_character_bio, task => task.content_item_id == character.Id);
        }

        private void HandleMapDetailsViewed(MapLocation mapLocation)
        {
            CheckStepCompletion(JobVO.JobTaskType.visit_map_location, task => task.map_location_id == mapLocation.Id);
        }

        private void HandleMapItemFound(uint mapItemId)
        {
            CheckStepCompletion(JobVO.JobTaskType.find_map_location_item, task => task.content_item_id == mapItemId);
        }

        private void HandleVlogViewed(VlogVideo vlog)
        {
            CheckStepCompletion(JobVO.JobTaskType.watch_vlog, task => task.content_item_id == vlog.Id);
        }

        private void HandleEpisodeViewed(EpisodeVideo episode)
        {
            CheckStepCompletion(JobVO.JobTaskType.watch_cyoa, task => task.content_item_id == episode.Id);
        }

        private void HandleMapLocationExplored(MapLocation location)
        {
            CheckStepCompletion(JobVO.JobTaskType.explore_map_location, task => task.map_location_id == location.Id);
        }

        /// <summary>
        /// Only the current task of each active job is tested, so an event for a later task does
        /// nothing until the job reaches it. Several active jobs can match one event, and each gets
        /// its own completion request.
        /// </summary>
        private void CheckStepCompletion(JobVO.JobTaskType type, System.Func<JobVO.Task, bool> predicate)
        {
            var completions = _playerController.GetActiveJobs().Join(
                _playerJobRepository.GetAllPlayerJobs(),
                a => a.id,
                p => p.Id,
                (a, p) => new { Task = a.nr, Job = p })
                .Where(d => d.Task < d.Job.Tasks.Count && d.Job.Tasks[d.Task].type == type && predicate(d.Job.Tasks[d.Task]))
                .Select(d => new { d.Task, d.Job });

            foreach (var completion in completions)
            {
                // Sends the current index plus one, so a match on task 0 sends 1. Done() ends the
                // chain, so this method does not wait for the backend, and nothing here updates
                // local state.
                _backendService.JobCompleteTask(completion.Job.Id, completion.Task + 1).Done();
            }
        }

        /// <summary>
        /// Calls to this method compile away unless the MM_TESTBUILD symbol is defined.
        /// </summary>
        [System.Diagnostics.Conditional("MM_TESTBUILD")]
        public void CompleteCurrentJobStep()
        {
            // Unlike CheckStepCompletion there is no type or content test, so every active job not
            // yet past its last task advances one step.
            var completions = _playerController.GetActiveJobs().Join(
                _playerJobRepository.GetAllPlayerJobs(),
                a => a.id,
                p => p.Id,
                (a, p) => new { Task = a.nr, Job = p })
                .Where(d => d.Task < d.Job.Tasks.Count);

            foreach (var completion in completions)
            {
                _backendService.JobCompleteTask(completion.Job.Id, completion.Task + 1).Done();
            }
        }
    }
}
