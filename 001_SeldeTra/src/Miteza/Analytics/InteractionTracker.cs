/*
 * Reports a click as an analytics interaction through InteractionSignal. The click counts only
 * when this object has an interactable Button and both _interaction and _page are set. The payload
 * holds the page, the content type label, the serialized key/value pairs and an optional page-view
 * flag.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.UI;

using Zenject;

namespace Miteza.Analytics{
  public class InteractionTracker : MonoBehaviour, IPointerClickHandler
  {
    [SerializeField]
    private string _interaction;
    [SerializeField]
    private string _page;
    [SerializeField]
    private bool _pageViewEvent;
    [SerializeField]
    private AnalyticsSection _section;
    [SerializeField]
    private AnalyticsContentType _contentType;
    [SerializeField]
    private TrackingContent[] _content;

    private Button _button;

    private InteractionSignal.Trigger _interactionTrigger;

    [Inject]
    private void Construct(InteractionSignal.Trigger interactionTrigger)
    {
  _interactionTrigger = interactionTrigger;
    }

    [Serializable]
    public class TrackingContent {
      public string Key;
      public string Value;
      }

    void Start()
    {
      // The Button is looked up once; without one, every click is ignored.
      _button = GetComponent<Button>();
    }

    public void OnPointerClick(PointerEventData eventData)
    {
      if (_button && _button.IsInteractable()) {
        if (!string.IsNullOrEmpty (_interaction) && !string.IsNullOrEmpty (_page)) {
  var contentParams = new Dictionary<string, object>(){
    {"page", _page},
    {"content_type", _contentType.ToLabel()}};
        for(int i = 0; i < _content.Length; i++){
            // Keys already present are skipped, so entries named page or content_type, and
            // repeated keys, keep the first value.
            if (!contentParams.ContainsKey(_content[i].Key)){
              contentParams.Add(_content[i].Key, _content[i].Value);
            }
          }
          if (_pageViewEvent){
            contentParams.Add("event_pageview", "1");
          }
          _interactionTrigger.Fire(_interaction, _section, contentParams);
          }
      }
    }
  }
}
