/*
 * Links timed adventure jobs across the backend, the player's server state and the local job
 * repository. On injection it subscribes to the logged-in signal, and on each login it turns every
 * active game's duration into a local finish time on Unity's game clock; Dispose removes that
 * subscription. Start, complete, stop and shorten requests go through the backend service and come
 * back as untyped promises, and a start also records the chosen sword ids on the matching active
 * game. Query methods read the player controller's active and completed lists, and IsAnyJobActive
 * also cancels an active game the repository does not know.
 */
using System;
using System.Linq;
using Common.Content;
using Common.Repositories;
using Common.User;
using GalnoRex;
using GalnoRex.Signals;
using RSG;
using UnityEngine;
using Zenject;

namespace SeldeTra.ForHireApp
{
    public sealed class AdventureJobController : IDisposable
    {
        private BackendService _backendService;
        private PlayerController _playerController;
        private AdventureJobRepository _adventureJobRepository;
        private LoggedInSignal _loggedInSignal;

        [Inject]
        // ReSharper disable once UnusedMember.Local
        private void Construct(BackendService backendService, PlayerController playerController, LoggedInSignal loggedInSignal, AdventureJobRepository adventureJobRepository)
        {
            _backendService = backendService;
            _playerController = playerController;
            _adventureJobRepository = adventureJobRepository;
            _loggedInSignal = loggedInSignal;

            // The subscription is made only after Zenject injects, and Dispose must run to remove
            // it.
            _loggedInSignal.Event += UpdateJobTimes;
        }

        public void Dispose()
        {
            _loggedInSignal.Event -= UpdateJobTimes;
        }

        public void UpdateJobTimes()
        {
            foreach (MeResponseVO.State.TimeGames.ActiveTimeGame activeJob in _playerController.GetActiveTimeGames())
            {
                AdventureJob job = _adventureJobRepository.GetAdventureJobById(activeJob.id);
                // Active games with no matching repository job are skipped here, not cancelled.
                if (job == null)
                {
                    continue;
                }

                // TimeFinished is in Time.time seconds, counted from this call: Time.time 120 with
                // duration 30 gives 150.
                job.TimeFinished = Time.time + activeJob.duration;
            }
        }

        public IPromise StartJob(AdventureJob job, params Sword[] swords)
        {
            // Swords are written to the local active-game entry only after the backend call
            // resolves; the last Then turns the typed result into a plain IPromise.
            return _backendService.TimeGameStart(job.Id, swords)
                .Then(r => { SetSwordsToActiveJob(job, swords); })
                .Then(() => Promise.Resolved());
        }

        public IPromise CompleteJob(AdventureJob job)
        {
            return _backendService.TimeGameComplete(job.Id).Then(r =>
            {
                // Stores the game-clock time of completion, which AdventureJobListView uses as a
                // sort key.
                job.SessionCompleteTime = Time.time;
                return Promise.Resolved();
            });
        }

        public IPromise StopJob(AdventureJob job)
        {
            return _backendService.TimeGameStop(job.Id).Then(r => Promise.Resolved());
        }

        public IPromise ShortenJobWithAd(AdventureJob job)
        {
            // At one second or less remaining no request is sent and an already resolved promise
            // is returned; the credit variant below uses the same rule.
            return job.TimeRemaining > 1f ? _backendService.TimeGameShortenWithAd(job.Id).Then(r => Promise.Resolved()) : Promise.Resolved();
        }

        public IPromise ShortenJobWithCredit(AdventureJob job)
        {
            return job.TimeRemaining > 1f ? _backendService.TimeGameShortenWithCredits(job.Id).Then(r => Promise.Resolved()): Promise.Resolved();
        }

        public bool IsAnyJobActive()
        {
            // Only the first active game is considered.
            MeResponseVO.State.TimeGames.ActiveTimeGame activeGame = _playerController.GetActiveTimeGames().FirstOrDefault();
            // An active game whose job is missing from the repository is cancelled locally and
            // then counts as no active job.
            if (activeGame != null && _adventureJobRepository.GetAdventureJobById(activeGame.id) == null)
            {
                _playerController.CancelTimeGameImmediate(activeGame.id);
                activeGame = null;
            }

            return activeGame != null;
        }

        public bool IsJobActive(AdventureJob job)
        {
            return _playerController.GetActiveTimeGames().Any(j => j.id == job.Id);
        }

        public bool IsJobCompleted(AdventureJob job)
        {
            return _playerController.GetCompletedTimeGames().Any(j => j == job.Id);
        }

        public AdventureJob GetActiveJob()
        {
            MeResponseVO.State.TimeGames.ActiveTimeGame activeJob = _playerController.GetActiveTimeGames().FirstOrDefault();
            return activeJob == null ? null : _adventureJobRepository.GetAdventureJobById(activeJob.id);
        }

        public MeResponseVO.State.TimeGames.ActiveTimeGame GetJobState(AdventureJob job)
        {
            return _playerController.GetActiveTimeGames().FirstOrDefault(j => j.id == job.Id);
        }

        public IPromise StopAllActiveJobs()
        {
            // Sends a stop for every active game at once, and the result resolves once all of
            // those requests have resolved.
            return Promise<EventsResponseVO>.All(_playerController.GetActiveTimeGames().Select(job => _backendService.TimeGameStop(job.id))).Then(e => Promise.Resolved());
        }

        private void SetSwordsToActiveJob(AdventureJob job, params Sword[] swords)
        {
            MeResponseVO.State.TimeGames.ActiveTimeGame activeJob = _playerController.GetActiveTimeGames().FirstOrDefault(j => j.id == job.Id);
            if (activeJob == null)
            {
                return;
            }

            // Replaces the list on the shared state object, which
            // AdventureJobItemController.ActiveSwords later reads; if no matching entry exists,
            // nothing is recorded.
            activeJob.swordIds = swords.Select(sword => sword.Id).ToList();
        }
    }
}
