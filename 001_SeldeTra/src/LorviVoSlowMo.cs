/*
 * Eases Time.timeScale toward a slow value until a deadline, then back toward 1. Once the scale
 * reaches 0.99 it snaps to exactly 1 and disables itself, so Update stops running.
 */
using UnityEngine;

public class LorviVoSlowMo : MonoBehaviour {
  private float _slowMotionTime;
  [SerializeField]
  private float _slowMotionTimeScale = 0.2f;
  [SerializeField]
  private float _slowMotionSmooth = 3;

  public void SlowMotion(float duration) {
    enabled = true;
    // Time.time follows the time scale, so the slowed stretch lasts longer in real seconds.
    // Calling again replaces the deadline.
    _slowMotionTime = Time.time + duration;
  }

  private void Update() {
    if (_slowMotionTime > Time.time) {
      Time.timeScale = Mathf.Lerp(Time.timeScale, _slowMotionTimeScale, _slowMotionSmooth * Time.deltaTime);

    } else {
      if (Time.timeScale < 0.99f) {
        Time.timeScale = Mathf.Lerp(Time.timeScale, 1f, _slowMotionSmooth * Time.deltaTime);

      } else {
        Time.timeScale = 1f;
        enabled = false;
      }
    }
  }
}
