/*
 * Sends an analytics interaction when its GameObject is clicked. On each pointer click it builds a
 * payload from its serialized fields and fires the injected InteractionSignal trigger. Zenject
 * supplies the trigger through Construct, and Start looks up the Button on the same object.
 */
using System;
using System.Collections.Generic;
using CalvaVan.Common.Signals;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Zenject;

public class InteractionTracker : MonoBehaviour, IPointerClickHandler
{
	[SerializeField] private string _interaction;
	[SerializeField] private string _page;
    [SerializeField] private bool _pageViewEvent;
	[SerializeField] private AnalyticsSection _section;
	[SerializeField] private AnalyticsContentType _contentType;
	[SerializeField] private TrackingContent[] _content;

	private Button _button;
    private InteractionSignal.Trigger _interactionTrigger;

	[Inject]
	private void Construct(InteractionSignal.Trigger interactionTrigger)
    {
        _interactionTrigger = interactionTrigger;
    }

	private void Start()
    {
		_button = GetComponent<Button>();
    }

	public void OnPointerClick(PointerEventData eventData)
    {
        // Nothing is sent before Start has run, when there is no Button, while the button is not
        // interactable, or when the interaction or page name is empty.
        if (_button && _button.IsInteractable() && !string.IsNullOrEmpty(_interaction) && !string.IsNullOrEmpty(_page))
        {
            var content = new Dictionary<string, object>
            {
                {"page", _page}, 
                {"content_type", _contentType.ToLabel()}
            };

            // Inspector entries whose key is already present are skipped, so "page",
            // "content_type" and the first of any duplicate keys take precedence.
            for (var i = 0; i < _content.Length; i++)
                if (!content.ContainsKey(_content[i].Key))
                    content.Add(_content[i].Key, _content[i].Value);

            // Marks the payload as also counting as a page view, using the string "1".
            if (_pageViewEvent)
                content.Add("event_pageview", "1");

            _interactionTrigger.Fire(_interaction, _section, content);
        }
	}

	[Serializable]
	public class TrackingContent
    {
		public string Key;
		public string Value;
    }
}
