using System.Collections;
using UnityEngine;

namespace Common
{
	/// <summary>
	/// Describes a class that is able to start coroutines.
	/// </summary>
	public interface ICoroutineProvider
	{
		/// <summary>
		/// Starts a coroutine with the given routine and returns a coroutine instance.
		/// </summary>
		Coroutine StartCoroutine(IEnumerator routine);

		/// <summary>
		/// Stops a running coroutine.
		/// </summary>
		void StopCoroutine(Coroutine routine);
	}
}
