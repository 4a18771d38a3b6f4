/*
 * MonoBehaviour that shows the remaining time as hours, minutes and seconds in three text fields.
 * A coroutine ticks once a second and then calls an optional callback. When the app regains focus
 * or unpauses, the remaining time is recomputed from the stored local end time, so time spent in
 * the background is counted.
 */
using System;
using System.Collections;
using TMPro;
using UnityEngine;

namespace Common {
    public class CountDown : MonoBehaviour {

        [SerializeField] private TMP_Text _hours;
        [SerializeField] private TMP_Text _minutes;
        [SerializeField] private TMP_Text _seconds;

        private int _duration;
        private DateTime _endTime;
        private Action _callback;

        public void SetCountdown(int duration, Action callback = null)
        {
            _duration = duration;
            _endTime = DateTime.Now.AddSeconds(duration);
            _callback = callback;
            // With zero or negative duration no routine starts: the text fields are not updated
            // and the callback never runs.
            if(_duration > 0) StartRoutine();
        }

        private void StartRoutine()
        {
            StopAllCoroutines();
            StartCoroutine(TickRoutine());
        }

        private void OnApplicationPause(bool paused)
        {
            if (paused) return;
            Resume();
        }

        private void OnApplicationFocus(bool focus)
        {
            if (focus) Resume();
        }

        private void Resume()
        {
            // Clamped at zero. If the time ran out while paused, only the zero display is shown
            // and the callback is not invoked.
            _duration = (int)Math.Max(0, (_endTime - DateTime.Now).TotalSeconds);
            if(_duration > 0) StartRoutine();
            else SetTimer();
        }
        
        private IEnumerator TickRoutine()
        {
            var wait = new WaitForSeconds(1f);

            // Counts down by one per one-second wait. The callback fires once the count reaches
            // zero, and the final 00:00:00 is drawn after it.
            while (_duration > 0)
            {
                SetTimer();
                yield return wait;
                _duration -= 1;
            }
            if(_callback != null) _callback();
            
            SetTimer();
        }

        private void SetTimer()
        {
            var time = TimeSpan.FromSeconds(_duration);
            // Days are folded into hours, so 90000 s (1 day 1 h) shows "25" hours and "00"
            // minutes.
            _hours.text = (time.Hours + (time.Days * 24)).ToString("00");
            _minutes.text = time.Minutes.ToString("00");
            _seconds.text = time.Seconds.ToString("00");
        }
    }

}
