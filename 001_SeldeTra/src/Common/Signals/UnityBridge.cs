using UnityEngine;
using Zenject;

namespace Common.Signals
{
	/// <summary>
	/// <para>Middleman between MonoBehaviours and the Zenject DIC.</para>
	///
	/// <para>Takes advantage of Zenject's constructor injection support to allow
	/// Monobehaviours to send and receieve Signals.</para>
	/// </summary>
	public class UnityBridge : MonoBehaviour, ICoroutineProvider
	{
		[Inject]
		private AppDidPauseSignal.Trigger _appDidPauseTrigger;

		[Inject]
		private AppDidResumeSignal.Trigger _appDidResumeTrigger;

		[Inject]
		private AppWillQuitSignal.Trigger _appWillQuitTrigger;

#pragma warning disable IDE0051 // Remove unused private members
		private void OnApplicationQuit()
		{
			_appWillQuitTrigger.Fire();
		}

		/// <summary>
		/// Unity passes true on going to the background and false on returning, so each call fires
		/// exactly one of the two signals.
		/// </summary>
		private void OnApplicationPause(bool pause)
		{
			if (pause)
			{
				_appDidPauseTrigger.Fire();
			}
			else
			{
				_appDidResumeTrigger.Fire();
			}
		}
#pragma warning restore IDE0051 // Remove unused private members

		/// <summary>
		/// The explicit implementation runs callers' coroutines on this object, so they stop when
		/// it is destroyed or deactivated.
		/// </summary>
		Coroutine ICoroutineProvider.StartCoroutine(System.Collections.IEnumerator routine)
		{
			return StartCoroutine(routine);
		}

		void ICoroutineProvider.StopCoroutine(Coroutine routine)
		{
			StopCoroutine(routine);
		}
	}
}
