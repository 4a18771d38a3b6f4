/*
 * Client side of timed adventure jobs. It starts, completes, stops and shortens jobs through
 * BackendService, and answers state questions from the player's active and completed time games.
 * Every login signal recomputes job end times from PlayerController's active time games. Backend
 * results are reduced to a plain IPromise. Successful starts and completions also update local
 * data: sword ids and SessionCompleteTime. Dispose removes the login subscription made in
 * Construct.
 */
using System;
using System.Linq;
using GalnoRex;
using CalvaVan.Common;
using CalvaVan.Common.User;
using GalnoRex.Signals;
using RSG;
using UnityEngine;
using Zenject;


namespace CalvaVan.SeldeTra.ForHireApp
{
    public sealed class AdventureJobController : IDisposable
    {
        private BackendService _backendService;
        private PlayerController _playerController;
        private AdventureJobRepository _adventureJobRepository;

        private LoggedInSignal _loggedInSignal;

        [Inject]
        private void Construct(BackendService backendService, PlayerController playerController,
            LoggedInSignal loggedInSignal, AdventureJobRepository adventureJobRepository)
        {
            _backendService = backendService;
            _playerController = playerController;
            _adventureJobRepository = adventureJobRepository;

            _loggedInSignal = loggedInSignal;

            _loggedInSignal.Event += UpdateJobTimes;
        }

        public void Dispose()
        {
            _loggedInSignal.Event -= UpdateJobTimes;
        }

        /// <summary>
        /// Duration is treated as time left from now: Time.time 50 and duration 120 give
        /// TimeFinished 170. Every active time game needs a matching job in the repository.
        /// </summary>
        public void UpdateJobTimes()
        {
            foreach (var activeTimeGame in _playerController.GetActiveTimeGames())
            {
                AdventureJob job = _adventureJobRepository.GetAdventureJobById(activeTimeGame.id);
                job.TimeFinished = Time.time + activeTimeGame.duration;
            }
        }


        /// <summary>
        /// After the server accepts, the chosen swords are written onto the local active time game;
        /// the last Then drops the response value.
        /// </summary>
        public IPromise StartJob(AdventureJob job, params Sword[] swords)
        {
            return _backendService.TimeGameStart(job.Id, swords)
                .Then(r => SetSwordsToActiveJob(job, swords))
                .Then(() => Promise.Resolved());
        }

        public IPromise CompleteJob(AdventureJob job)
        {
            return _backendService.TimeGameComplete(job.Id)
                .Then(r => { job.SessionCompleteTime = Time.time; return Promise.Resolved(); });
        }

        public IPromise StopJob(AdventureJob job)
        {
            return _backendService.TimeGameStop(job.Id)
                .Then(r => Promise.Resolved());
        }

        /// <summary>
        /// Resolves at once without a request when one second or less remains, including when the
        /// job has already passed TimeFinished.
        /// </summary>
        public IPromise ShortenJobWithAd(AdventureJob job)
        {
            if (job.TimeRemaining > 1f)
            {
            return _backendService.TimeGameShortenWithAd(job.Id)
                .Then(r => Promise.Resolved());
            }
            return Promise.Resolved();
        }

        /// <summary>
        /// Same one-second threshold as ShortenJobWithAd, but the shortening is paid with credits.
        /// </summary>
        public IPromise ShortenJobWithCredit(AdventureJob job)
        {
            if (job.TimeRemaining > 1f)
            {
            return _backendService.TimeGameShortenWithCredits(job.Id)
                .Then(r => Promise.Resolved());
            }
            return Promise.Resolved();
        }

        public bool IsAnyJobActive()
        {
            return _playerController.GetActiveTimeGames().Any();
        }

        public bool IsJobActive(AdventureJob job)
        {
            return _playerController.GetActiveTimeGames().Any(j => j.id == job.Id);
        }

        public bool IsJobCompleted(AdventureJob job)
        {
            // Completed time games are held as plain ids.
            return _playerController.GetCompletedTimeGames().Any(j => j == job.Id);
        }

        public AdventureJob GetActiveJob()
        {
            // Only the first active time game counts; the result is null when none is active.
            var activeJob = _playerController.GetActiveTimeGames().FirstOrDefault();

            if (activeJob == null)
                return null;

            return _adventureJobRepository.GetAdventureJobById(activeJob.id);
        }

        public GalnoRex.MeResponseVO.State.TimeGames.ActiveTimeGame GetJobState(AdventureJob job)
        {
            return _playerController.GetActiveTimeGames().FirstOrDefault(j => j.id == job.Id);
        }

        /// <summary>
        /// Sends a stop for each active time game at once. Resolves when all succeed, rejects if
        /// any fails, and resolves straight away when none are active.
        /// </summary>
        public IPromise StopAllActiveJobs()
        {
            return Promise<EventsResponseVO>
                .All(_playerController
                    .GetActiveTimeGames()
                    .Select(job => _backendService.TimeGameStop(job.id)))
                .Then(e => Promise.Resolved());
        }

        //Add starting swords to active job
        private void SetSwordsToActiveJob(AdventureJob job, params Sword[] swords)
        {
            var timeGame = _playerController.GetActiveTimeGames().FirstOrDefault(j => j.id == job.Id);
            // Returns quietly when the player state does not list the job as active.
            if (timeGame == null)
                return;

            // Replaces any earlier sword ids with the ids of the given swords.
            timeGame.swordIds = swords.Select(sword => sword.Id).ToList();
        }
    }
}
