using System;
using UnityEngine;

namespace CalvaVan.UI {
  /// <summary>
  /// Takes the back-button registrations of a frame; the highest priority one runs.
  /// </summary>
  public interface IAndroidBackButtonController {
    void SetBackEventObject(GameObject target, int priority);

    void SetBackEventObject(Action action, int priority);
  }
}
