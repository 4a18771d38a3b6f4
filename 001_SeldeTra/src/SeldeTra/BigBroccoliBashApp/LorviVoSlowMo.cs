/*
 * Eases Time.timeScale toward a slow value for a given duration, then back to normal speed, and
 * disables itself once time runs at full speed again.
 */
namespace SeldeTra.BigBroccoliBashApp
{
    using UnityEngine;

    public class LorviVoSlowMo : MonoBehaviour
    {
        private float _slowMotionTime;
        [SerializeField]
        private float _slowMotionTimeScale = 0.2f;
        [SerializeField]
        private float _slowMotionSmooth = 3f;

        public void SlowMotion(float duration)
        {
            enabled = true;
            // A new call replaces the end time, so overlapping calls extend or shorten the slow
            // phase.
            _slowMotionTime = Time.time + duration;
        }

        private void Update()
        {
            if (_slowMotionTime > Time.time)
            {
                // Time.time and Time.deltaTime are both scaled, so the duration runs in slowed
                // game time and the easing itself slows as timeScale drops.
                Time.timeScale = Mathf.Lerp(Time.timeScale, _slowMotionTimeScale, _slowMotionSmooth * Time.deltaTime);
            }
            else if (Time.timeScale < 0.99f)
            {
                Time.timeScale = Mathf.Lerp(Time.timeScale, 1f, _slowMotionSmooth * Time.deltaTime);
            }
            else
            {
                Time.timeScale = 1f;
                enabled = false;
            }
        }
    }
}
