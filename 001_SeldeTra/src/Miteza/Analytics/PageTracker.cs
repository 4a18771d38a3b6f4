/*
 * Fires an app-page signal with the configured call, section and subsection on every enable, so
 * re-activating a page reports it again.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

using Zenject;

using Miteza;
using Miteza.Analytics;


namespace Miteza.Analytics
{
  public class PageTracker : MonoBehaviour
  {
    [SerializeField]
    [Tooltip("call that will be fired OnEnable")]
    private string _stateCall;
    [SerializeField]
    private AnalyticsSection _section;
    [SerializeField]
    private AnalyticsSubSection _subsection;

    [Inject]
    private AppPageSignal.Trigger _appPageTrigger;

    private void OnEnable() {
      // Nothing is sent if the call is empty or the trigger has not been injected yet.
      if (!string.IsNullOrEmpty(_stateCall) && _appPageTrigger != null) {
        _appPageTrigger.Fire(_stateCall, _section, _subsection);
      }
    }
  }
}
