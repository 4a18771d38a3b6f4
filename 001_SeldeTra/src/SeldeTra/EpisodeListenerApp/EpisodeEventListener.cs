/*
 * Bridges two Zenject signals to UnityEvents that can be wired in the inspector. A ready cooldown
 * forwards its id, and a failed episode detection forwards its reason string. Handlers are
 * attached in Start and removed in OnDestroy, so Construct must have run before Start.
 */
using Common;
using UnityEngine;
using UnityEngine.Events;
using Zenject;

namespace SeldeTra.EpisodeListenerApp
{
	public class EpisodeEventListener : MonoBehaviour
	{
		/// <summary>
		/// A concrete subclass lets the uint event be serialized and shown in the inspector, which
		/// a bare generic UnityEvent&lt;uint&gt; field cannot.
		/// </summary>
		[System.Serializable]
		public class UintEvent : UnityEvent<uint>
		{
		}

		private CooldownReadySignal _cooldownReadySignal;
		private EpisodeDetectionFailedSignal _episodeFailedSignal;

		[SerializeField] private UintEvent _onCooldownReady = new UintEvent();
		[SerializeField] private UnityEventExt.StringEvent _onEpisodeFailed = new UnityEventExt.StringEvent();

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

		private void EpisodeFailedSignal(string message)
		{
			_onEpisodeFailed.Invoke(message);
		}

		private void CooldownReadySignal(uint id)
		{
			_onCooldownReady.Invoke(id);
		}
	}
}
