/*
 * Tracks the player's for-hire jobs by matching the player's active-job entries (a job id plus a
 * task index `nr`) against the job repository. Start, stop and complete requests go to the backend
 * service. Queries report the current job, its task, and the app and label that fit that task;
 * most of them look only at the first active entry. The constructor subscribes seven content
 * signals and Dispose removes them. Every handler funnels into CheckStepCompletion, which reports
 * a task done when the viewed or found content matches an active job's current task.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Common.Content;
using Common.Repositories;
using Common.Signals;
using Common.User;
using Localization;
using GalnoRex;
using static GalnoRex.Content.JobVO;
using static GalnoRex.MeResponseVO.State.Jobs;
using RSG;
using UnityEngine;
using Zenject;

namespace SeldeTra.ForHireApp
{
    public sealed class PlayerJobController : IDisposable, IInitializable
    {
        private readonly BackendService _backendService;
        private readonly PlayerController _playerController;
        private readonly PlayerJobRepository _playerJobRepository;
        private readonly AllSeldeTra _allSeldeTra;
        private readonly Localizer _localizer;
        /// <summary>
        /// Fired only from CompleteJob, after the backend accepts the completion, so listeners can
        /// refresh their job lists.
        /// </summary>
        private readonly PlayerJobsUpdatedSignal.Trigger _playerJobsUpdatedTrigger;
        private readonly SwordDetailsViewedSignal _swordDetailsViewed;
        private readonly CharacterDetailsViewedSignal _characterDetailsViewed;
        private readonly MapLocationDetailsViewedSignal _mapDetailsViewed;
        private readonly MapLocationItemFoundSignal _mapItemFound;
        private readonly VlogVideoViewedSignal _vlogViewed;
        private readonly EpisodeVideoViewedSignal _episodeViewed;
        private readonly MapLocationExploredSignal _mapLocationExplored;

        /// <summary>
        /// Handlers are attached here rather than in Initialize, so events are handled from
        /// construction onward. Dispose must detach each of the seven handlers to stop the signals
        /// from calling into a disposed instance.
        /// </summary>
        public PlayerJobController(
            BackendService backendService,
            PlayerController playerController,
            PlayerJobRepository playerJobRepository,
            AllSeldeTra allSeldeTra,
            Localizer localizer,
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
            _localizer = localizer;
            _playerJobsUpdatedTrigger = playerJobsUpdatedTrigger;
            _swordDetailsViewed = swordDetailsViewed;
            _characterDetailsViewed = characterDetailsViewed;
            _mapDetailsViewed = mapDetailsViewed;
            _mapItemFound = mapItemFound;
            _vlogViewed = vlogViewed;
            _episodeViewed = episodeViewed;
            _mapLocationExplored = mapLocationExplored;

            _swordDetailsViewed.Event += HandleSwordDetailsViewed;
            _characterDetailsViewed.Event += HandleCharacterDetailsViewed;
            _mapDetailsViewed.Event += HandleMapDetailsViewed;
            _mapItemFound.Event += HandleMapItemFound;
            _vlogViewed.Event += HandleVlogViewed;
            _episodeViewed.Event += HandleEpisodeViewed;
            _mapLocationExplored.Event += HandleMapLocationExplored;
        }

        /// <summary>
        /// Left empty; the interface still requires the method.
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

        /// <summary>
        /// Resolves once the backend call resolves, and the response is discarded. Whether the job
        /// counts as active afterwards is read from PlayerController, not from this class.
        /// </summary>
        public IPromise StartJob(PlayerJob job)
        {
            return _backendService.JobStart(job.Id).Then(r =>
            {
                return Promise.Resolved();
            });
        }

        public IPromise StopJob(PlayerJob job)
        {
            return _backendService.JobStop(job.Id).Then(r =>
            {
                return Promise.Resolved();
            });
        }

        /// <summary>
        /// Stamps the job with Time.time (seconds since the game started) and fires the update
        /// signal. Both happen only on success; a rejected backend call passes through without
        /// touching the job.
        /// </summary>
        public IPromise CompleteJob(PlayerJob job)
        {
            return _backendService.JobComplete(job.Id).Then(r =>
            {
                job.SessionCompleteTime = Time.time;
                _playerJobsUpdatedTrigger.Fire();

                return Promise.Resolved();
            });
        }

        public bool IsJobActive(PlayerJob job)
        {
            return _playerController.GetActiveJobs().Any(j => j.id == job.Id);
        }

        /// <summary>
        /// Has a side effect despite being a query. If the first active entry has no repository
        /// job, it is cancelled at once and the method reports false. For example, active id 7
        /// missing from the repository leads to CancelJobImmediate(7) and false. Only the first
        /// active entry is checked.
        /// </summary>
        public bool IsAnyJobActive()
        {
            var activeJob = _playerController.GetActiveJobs().FirstOrDefault();
            if (activeJob != null && _playerJobRepository.GetPlayerJobById(activeJob.id) == null)
            {
                // For some reason we aren't able to find a job with this id so the app will crash.
                // Just cancel the job so The Player can resume normal function
                _playerController.CancelJobImmediate(activeJob.id);
                activeJob = null;
            }
            
            return activeJob != null;
        }

        public bool IsJobCompleted(PlayerJob job)
        {
            // The completed list holds bare job ids, unlike the active list, whose entries carry
            // id and nr.
            return _playerController.GetCompletedJobs().Any(j => j == job.Id);
        }

        /// <summary>
        /// Returns null both when nothing is active and when the repository has no job for the
        /// active id.
        /// </summary>
        public PlayerJob GetActiveJob()
        {
            var activeJob = _playerController.GetActiveJobs().FirstOrDefault();
            if (activeJob == null)
            {
                return null;
            }

            return _playerJobRepository.GetPlayerJobById(activeJob.id);
        }

        /// <summary>
        /// `nr` is used as a zero-based index into Tasks. When it reaches TotalTasks, no task is
        /// left and null is returned. For example, with TotalTasks 3, nr 2 yields Tasks[2] and nr 3
        /// yields null.
        /// </summary>
        public Task GetActiveTask()
        {
            var activeJob = _playerController.GetActiveJobs().FirstOrDefault();
            if (activeJob == null)
            {
                return null;
            }

            var playerJob = _playerJobRepository.GetPlayerJobById(activeJob.id);
            if (playerJob == null)
            {
                return null;
            }

            if (activeJob.nr >= playerJob.TotalTasks)
            {
                return null;
            }

            return playerJob.Tasks[activeJob.nr];
        }

        /// <summary>
        /// Returns the raw active-job entry (id and nr) for this job, or null if it is not active.
        /// </summary>
        public ActiveJob GetJobState(PlayerJob job)
        {
            return _playerController.GetActiveJobs().FirstOrDefault(j => j.id == job.Id);
        }

        /// <summary>
        /// Issues one JobStop per active job at the same time. The result resolves when all of them
        /// resolve and rejects if any one rejects. With no active jobs it resolves immediately.
        /// </summary>
        public IPromise StopAllActiveJobs()
        {
            return Promise<EventsResponseVO>.All(
                _playerController.GetActiveJobs().Select(job => _backendService.JobStop(job.id)))
                    .Then(e =>
                    {
                        return Promise.Resolved();
                    });
        }

        /// <summary>
        /// The inner join drops active entries that have no repository job. The Count check skips
        /// jobs whose tasks are all done. The query is deferred, so it re-reads the active jobs and
        /// the repository each time it is enumerated.
        /// </summary>
        public IEnumerable<uint> GetActiveMapItemIds()
        {
            return _playerController.GetActiveJobs()
                .Join(
                    _playerJobRepository.GetAllPlayerJobs(),
                    a => a.id,
                    j => j.Id,
                    (a, j) => new {Task = a.nr, Job = j}
                )
                .Where(d => d.Task < d.Job.Tasks.Count && d.Job.Tasks[d.Task].type == JobTaskType.find_map_location_item)
                .Select(d => d.Job.Tasks[d.Task].content_item_id);
        }

        /// <summary>
        /// Uses the same join and filter as GetActiveMapItemIds, but returns the first matching
        /// task itself, or null when none matches.
        /// </summary>
        public Task GetActiveMapItemTask()
        {
            return _playerController.GetActiveJobs()
                .Join(
                    _playerJobRepository.GetAllPlayerJobs(),
                    a => a.id,
                    j => j.Id,
                    (a, j) => new {Task = a.nr, Job = j}
                )
                .Where(d => d.Task < d.Job.Tasks.Count && d.Job.Tasks[d.Task].type == JobTaskType.find_map_location_item)
                .Select(d => d.Job.Tasks[d.Task])
                .FirstOrDefault();
        }

        /// <summary>
        /// Picks the app settings that fit the current task of the first active job. It falls back
        /// to ForHireApp when there is no active job, the repository lacks the job, every task is
        /// done, or the task type is unrecognised; only the last case logs a warning.
        /// </summary>
        public SeldeTraSettings GetActiveSeldeTraSettings()
        {
            var activeJob = _playerController.GetActiveJobs().FirstOrDefault();
            if (activeJob == null)
            {
                return _allSeldeTra.ForHireApp;
            }

            var playerJob = _playerJobRepository.GetPlayerJobById(activeJob.id);
            if (playerJob == null)
            {
                return _allSeldeTra.ForHireApp;
            }

            if (activeJob.nr >= playerJob.TotalTasks)
            {
                return _allSeldeTra.ForHireApp;
            }

            // Both map task kinds and the item hunt open the maps app. Both video task kinds open
            // the videos app.
            switch (playerJob.Tasks[activeJob.nr].type)
            {
                case JobTaskType.view_sword:
                    return _allSeldeTra.SwordCollectionApp;

                case JobTaskType.read_character_bio:
                    return _allSeldeTra.ContactsApp;

                case JobTaskType.visit_map_location:
                case JobTaskType.explore_map_location:
                case JobTaskType.find_map_location_item:
                    return _allSeldeTra.MapsApp;

                case JobTaskType.watch_vlog:
                case JobTaskType.watch_cyoa:
                    return _allSeldeTra.VideosApp;
            }

            UnityEngine.Debug.LogWarning("Couldn't find :" + playerJob.Tasks[activeJob.nr].type);
            return _allSeldeTra.ForHireApp;
        }

        /// <summary>
        /// Maps a task type to a localized verb. An unmatched type falls back to the same key used
        /// for location tasks.
        /// </summary>
        public string GetTaskLabel(Task task)
        {
            switch (task.type)
            {
                case JobTaskType.view_sword:
                    return _localizer["forhire_label_job_task_view"];

                case JobTaskType.read_character_bio:
                    return _localizer["forhire_label_job_task_read"];

                case JobTaskType.visit_map_location:
                case JobTaskType.explore_map_location:
                    return _localizer["forhire_label_job_task_goto"];

                case JobTaskType.find_map_location_item:
                    return _localizer["forhire_label_job_task_find"];

                case JobTaskType.watch_vlog:
                case JobTaskType.watch_cyoa:
                    return _localizer["forhire_label_job_task_watch"];
            }

            // return a default if none of them match
            return _localizer["forhire_label_job_task_goto"];
        }

        /// <summary>
        /// Sword, character, item, vlog and episode tasks match on content_item_id.
        /// </summary>
        private void HandleSwordDetailsViewed(Sword sword)
        {
            CheckStepCompletion(JobTaskType.view_sword, task => task.content_item_id == sword.Id);
        }

        private void HandleCharacterDetailsViewed(Character character)
        {
            CheckStepCompletion(JobTaskType.read_character_bio, task => task.content_item_id == character.Id);
        }

        /// <summary>
        /// Location tasks match on map_location_id, not content_item_id.
        /// </summary>
        private void HandleMapDetailsViewed(MapLocation mapLocation)
        {
            CheckStepCompletion(JobTaskType.visit_map_location, task => task.map_location_id == mapLocation.Id);
        }

        private void HandleMapItemFound(uint mapItemId)
        {
            CheckStepCompletion(JobTaskType.find_map_location_item, task => task.content_item_id == mapItemId);
        }

        private void HandleVlogViewed(VlogVideo vlog)
        {
            CheckStepCompletion(JobTaskType.watch_vlog, task => task.content_item_id == vlog.Id);
        }

        private void HandleEpisodeViewed(EpisodeVideo episode)
        {
            CheckStepCompletion(JobTaskType.watch_cyoa, task => task.content_item_id == episode.Id);
        }

        private void HandleMapLocationExplored(MapLocation location)
        {
            CheckStepCompletion(JobTaskType.explore_map_location, task => task.map_location_id == location.Id);
        }

        /// <summary>
        /// Checks only each job's current task, so content viewed for a later task in the same job
        /// does not count early. Every active job whose current task matches gets its own backend
        /// call.
        /// </summary>
        private void CheckStepCompletion(JobTaskType type, Func<Task, bool> predicate)
        {
            // Join active jobs against repository to find which ones match this task type
            var activeMatchingJobs = _playerController.GetActiveJobs()
                .Join(
                    _playerJobRepository.GetAllPlayerJobs(),
                    a => a.id,
                    p => p.Id,
                    (a, p) => new {Task = a.nr, Job = p}
                )
                .Where(d => d.Task < d.Job.Tasks.Count && d.Job.Tasks[d.Task].type == type
                            && predicate(d.Job.Tasks[d.Task]))
                .Select(d => new {d.Job, d.Task});

            // The deferred query runs here, once, against the active jobs as they are at the
            // moment of the event.
            foreach (var activeMatchingJob in activeMatchingJobs)
            {
                // Sends nr + 1, so a job on its first task (nr 0) reports 1. Done() fires and
                // forgets the call, so no local state changes here. Any refresh depends on what
                // the backend response triggers elsewhere.
                _backendService.JobCompleteTask(activeMatchingJob.Job.Id, activeMatchingJob.Task + 1).Done();
            }
        }

        /// <summary>
        /// The Conditional attribute removes every call to this method unless MM_TESTBUILD is
        /// defined in the calling build. It advances the current task of every active job that
        /// still has tasks left, whatever the task type.
        /// </summary>
        [Conditional("MM_TESTBUILD")]
        public void CompleteCurrentJobStep()
        {
            var activeMatchingJobs = _playerController.GetActiveJobs()
                .Join(
                    _playerJobRepository.GetAllPlayerJobs(),
                    a => a.id,
                    p => p.Id,
                    (a, p) => new {Task = a.nr, Job = p}
                )
                .Where(d => d.Task < d.Job.Tasks.Count);

            foreach (var activeMatchingJob in activeMatchingJobs)
            {
                _backendService.JobCompleteTask(activeMatchingJob.Job.Id, activeMatchingJob.Task + 1).Done();
            }
        }
    }
}
