/*
 * Shows a countdown as hours, minutes and seconds in three text fields. SetTimeState either draws
 * a fixed time, or starts a coroutine that redraws once a second against an end time on the
 * real-time clock and then invokes the completion callback. OnEnable restarts that coroutine,
 * because Unity stops coroutines when the object is disabled. The end time is absolute, so the
 * countdown still catches up after the object has been disabled.
 */
using System;
using System.Collections;
using TMPro;
using UnityEngine;

namespace Common;

public class TimerView : MonoBehaviour
{
    [SerializeField] private TMP_Text _hours;
    [SerializeField] private TMP_Text _minutes;
    [SerializeField] private TMP_Text _seconds;

    private float _endTime;
    private bool _isRunning;
    private Action _onComplete;

    public void SetTimeState(float time, bool isRunning = false, Action onComplete = null)
    {
        _onComplete = onComplete;
        _endTime = Time.realtimeSinceStartup + time;
        _isRunning = isRunning;
        // Stops any earlier countdown so that two coroutines never write to the fields at once.
        StopAllCoroutines();

        if (isRunning)
        {
            StartCoroutine(CalculateTimeRoutine());
        }
        else
        {
            SetTimer(TimeSpan.FromSeconds(time));
        }
    }

    private void OnEnable()
    {
        if (_isRunning)
        {
            StartCoroutine(CalculateTimeRoutine());
        }
    }

    private IEnumerator CalculateTimeRoutine()
    {
        var wait = new WaitForSeconds(1f);

        while (Time.realtimeSinceStartup <= _endTime && _isRunning)
        {
            var timeLeft = _endTime - Time.realtimeSinceStartup;
            var time = timeLeft < 0 ? TimeSpan.FromSeconds(0) : TimeSpan.FromSeconds(_endTime - Time.realtimeSinceStartup);

            SetTimer(time);
            yield return wait;
        }

        _isRunning = false;
        _onComplete?.Invoke();
    }

    private void SetTimer(TimeSpan time)
    {
        // Days are folded into hours, so 1 day 3 hours shows as 27. The "00" format only pads to
        // two digits, so more than 99 hours shows three digits.
        _hours.text = (time.Hours + time.Days * 24).ToString("00");
        _minutes.text = time.Minutes.ToString("00");
        _seconds.text = time.Seconds.ToString("00");
    }
}
