/*
 * Fires an AppPageSignal every time its GameObject is enabled, sending the configured call name,
 * section and subsection through the injected trigger. An empty call name sends nothing.
 */
using CalvaVan.Common.Signals;
using UnityEngine;
using Zenject;

public class PageTracker : MonoBehaviour
{
	[SerializeField, Tooltip("call that will be fired OnEnable")] private string _stateCall;
	[SerializeField] private AnalyticsSection _section;
	[SerializeField] private AnalyticsSubSection _subsection;

	private AppPageSignal.Trigger _appPageTrigger;

	[Inject]
	private void Construct(AppPageSignal.Trigger appPageTrigger)
    {
        _appPageTrigger = appPageTrigger;
    }

	private void OnEnable()
    {
        if (!string.IsNullOrEmpty(_stateCall))
            _appPageTrigger.Fire(_stateCall, _section, _subsection);
	}
}
