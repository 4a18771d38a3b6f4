/*
 * Forwards two app signals to Unity events wired in the inspector: the cooldown-ready signal's
 * uint value and the episode detection failure message. It subscribes in Start and unsubscribes in
 * OnDestroy, relying on injection having run before Start.
 */
using System;
using CalvaVan.Common;
using UnityEngine.Events;
using Zenject;

namespace CalvaVan.SeldeTra.EpisodeListenerApp
{
	public class EpisodeEventListener : UnityEngine.MonoBehaviour
	{
		private CooldownReadySignal _cooldownReadySignal;
		private EpisodeDetectionFailedSignal _episodeFailedSignal;

		[Inject]
		private void Construct(CooldownReadySignal cooldownReadySignal, EpisodeDetectionFailedSignal episodeFailedSignal)
		{
			_cooldownReadySignal = cooldownReadySignal;
			_episodeFailedSignal = episodeFailedSignal;
		}

		private void Start()
		{
			_cooldownReadySignal.Event += CooldownReadySignal;
			_episodeFailedSignal.Event += EpisodeFailedSignal;
		}
	
		private void OnDestroy()
		{
			_cooldownReadySignal.Event -= CooldownReadySignal;
			_episodeFailedSignal.Event -= EpisodeFailedSignal;
		}
		
		[Serializable]
		public class UintEvent : UnityEvent<uint> { }
		
		/// <summary>
		/// Initialized inline so Invoke has an event object even before any listeners are wired.
		/// </summary>
		[UnityEngine.SerializeField] private UintEvent _onCooldownReady = new UintEvent();
		[UnityEngine.SerializeField] private UnityEventExt.StringEvent _onEpisodeFailed = new UnityEventExt.StringEvent();
		
		private void EpisodeFailedSignal(string message)
		{
			_onEpisodeFailed.Invoke(message);
		}

		private void CooldownReadySignal(uint obj)
		{
			_onCooldownReady.Invoke(obj);
		}
	}
}
