/*
 * Tracks per-id cooldowns as UTC end times and runs one coroutine per id that fires
 * CooldownReadySignal when its wait ends. The set is saved to the user profile under
 * "cooldowns.json". On login it is reloaded, and each timer is re-armed from the time remaining.
 * On logout it is saved and then cleared, and a cooldown error signal starts a new cooldown.
 * Initialize must run before any of these signals arrive; Dispose unsubscribes, saves and stops
 * the running timers.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Common.User;
using Zenject;
using GalnoRex.Signals;
using UnityEngine;


namespace Common
{
    public class CooldownController : IDisposable, IInitializable
    {
        private const string _identifier = "cooldowns.json";
        private readonly CooldownReadySignal.Trigger _cooldownDoneTrigger;
        private readonly ProfileManager _profileManager;
        private readonly ICoroutineProvider _coroutineProvider;

        /// <summary>
        /// Cooldown does not override equality, so this set compares by reference; one entry per id
        /// is kept only because SetCooldown removes an existing one before adding.
        /// </summary>
        private readonly HashSet<Cooldown> _cooldowns;
        private readonly Dictionary<uint, Coroutine> _timers;

        private CooldownErrorSignal _cooldownErrorSignal;
        private readonly LoggedOutSignal _loggedOutSignal;
        private readonly LoggedInSignal _loggedInSignal;

        [Inject]
        public CooldownController(
            CooldownReadySignal.Trigger cooldownDoneTrigger, 
            ProfileManager profileManager, 
            ICoroutineProvider coroutineProvider,
            CooldownErrorSignal cooldownErrorSignal,
            LoggedOutSignal loggedOutSignal,
            LoggedInSignal loggedInSignal
            )
        {
            _cooldownDoneTrigger = cooldownDoneTrigger;
            _profileManager = profileManager;
            _coroutineProvider = coroutineProvider;
            _cooldownErrorSignal = cooldownErrorSignal;
            _loggedOutSignal = loggedOutSignal;
            _loggedInSignal = loggedInSignal;

            _cooldowns = new HashSet<Cooldown>();
            _timers = new Dictionary<uint, Coroutine>();
        }

        public void Initialize()
        {
            _cooldownErrorSignal.Event += HandleCooldownError;
            _loggedOutSignal.Event += HandleLoggedOutSignal;
            _loggedInSignal.Event += HandleLoggedInSignal;
        }

        private void HandleLoggedInSignal()
        {
            FillCooldowns();
        }

        private void HandleLoggedOutSignal()
        {
            SaveCooldowns();
            ClearCooldowns();
        }

        public void Dispose()
        {
            _cooldownErrorSignal.Event -= HandleCooldownError;
            _loggedOutSignal.Event -= HandleLoggedOutSignal;
            _loggedInSignal.Event -= HandleLoggedInSignal;
            SaveCooldowns();
            DisposeCooldowns();
        }

        /// <summary>
        /// A duration of zero or less fires the ready signal at once and returns before saving.
        /// Example: id 7 with 90 sets endTime to now plus 90 s, starts a 90-second coroutine and
        /// saves the set.
        /// </summary>
        public void SetCooldown(uint id, int duration)
        {
            Debug.LogFormat("<color=orange>Setting cooldown for {0} to {1} seconds</color>", id, duration);
            if (duration <= 0)
            {
                OnCooldownComplete(id);
                return;
            }
            
            if (_cooldowns.Any(cooldown => cooldown.id == id))
            {
                // The indexer assumes a timer exists for every tracked cooldown.
                _cooldowns.RemoveWhere(c => c.id == id);
                _coroutineProvider.StopCoroutine(_timers[id]);
                _timers.Remove(id);
            }

            var endTime = DateTimeOffset.UtcNow.AddSeconds(duration);

            _cooldowns.Add(new Cooldown
            {
                id = id,
                endTime = endTime
            });

            // After a cooldown completes, its entry leaves _cooldowns but its timer stays in
            // _timers; this check removes that leftover before adding a new one.
            if (_timers.ContainsKey(id))
            {
                _coroutineProvider.StopCoroutine(_timers[id]);
                _timers.Remove(id);
            }
            
            _timers.Add(id, _coroutineProvider.StartCoroutine(CooldownRoutine(id, duration)));
            
            SaveCooldowns();
        }

        public void SetCooldown(uint id, DateTimeOffset endTime)
        {
            // The fractional part is dropped, so 30.7 s left becomes 30; an end time already past
            // gives zero or less and completes immediately.
            SetCooldown(id, (int) (endTime - DateTimeOffset.UtcNow).TotalSeconds);
        }

        /// <summary>
        /// Returns whole seconds left, or 0 when the id is not tracked. It can also be 0 or
        /// negative when the time has passed but the coroutine has not yet fired.
        /// </summary>
        public int GetDuration(uint id)
        {

            if (_cooldowns.Any(c => c.id == id))
            {
                var cooldown = _cooldowns.First(c => c.id == id);
                return (int)(cooldown.endTime - DateTimeOffset.UtcNow).TotalSeconds;
            }
            return 0;
        }

        private void ClearCooldowns()
        {
            // Only timers whose id still has a cooldown entry are stopped and removed here.
            foreach (var cooldown in _cooldowns)
            {
                if (!_timers.ContainsKey(cooldown.id)) continue;
                _coroutineProvider.StopCoroutine(_timers[cooldown.id]);
                _timers.Remove(cooldown.id);
            }
            _cooldowns.Clear();
        }

        private void HandleCooldownError(uint id, int duration)
        {
            SetCooldown(id, duration);
        }

        private void OnCooldownComplete(uint id)
        {
            _cooldowns.RemoveWhere(cooldown => cooldown.id == id);
            Debug.LogFormat("<color=orange>Cooldown ready: {0}</color>", id);
            _cooldownDoneTrigger.Fire(id);
        }

        private void FillCooldowns()
        {
            ClearCooldowns();
            // A missing profile entry is treated as an empty list. Each stored end time goes
            // through the DateTimeOffset overload, so expired cooldowns fire ready straight away
            // and the rest restart with their remaining time.
            var cooldowns = _profileManager.ReadFromProfile<List<Cooldown>>(_identifier) ?? new List<Cooldown>();
            for (var i = 0; i < cooldowns.Count; i++)
            {
                SetCooldown(cooldowns[i].id, cooldowns[i].endTime);
            }
        }

        private void SaveCooldowns()
        {
            // Written after every change and also on logout before the clear.
            _profileManager.WriteToProfile(_cooldowns, _identifier);
        }

        private void DisposeCooldowns()
        {
            // Stops every stored coroutine but leaves both collections as they are.
            if (_coroutineProvider != null)
            {
                foreach (var kvp in _timers)
                {
                    _coroutineProvider.StopCoroutine(kvp.Value);
                }
            }
        }

        private IEnumerator CooldownRoutine(uint id, int duration)
        {
            // WaitForSeconds runs on scaled game time while endTime is wall-clock UTC, so changes
            // to Time.timeScale shift when this fires relative to endTime.
            yield return new WaitForSeconds(duration);

            OnCooldownComplete(id);
        }
    }

    /// <summary>
    /// Serializable record of a cooldown's id and UTC end time, written to and read from the
    /// profile.
    /// </summary>
    [Serializable]
    public class Cooldown
    {
        public uint id { get; set; }
        public DateTimeOffset endTime { get; set; }
    }

    /// <summary>
    /// Signal carrying the id of the cooldown that has just finished.
    /// </summary>
    public class CooldownReadySignal : Zenject.Signal<uint>
    {
        public class Trigger : TriggerBase
        {
        }
    }
}
