/*
 * Opens the debug error page when the button is held for two seconds. Releasing earlier stops
 * every coroutine on this component, which cancels the pending open.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.EventSystems;

namespace SeldeTra.ErrorApp
{
	public class ErrorDebugButton : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
	{
		[SerializeField] private ErrorMainView _errorMainView;

		public void OnPointerDown(PointerEventData eventData)
		{
			StartCoroutine(HoldButtonCoroutine());
		}

		public void OnPointerUp(PointerEventData eventData)
		{
			StopAllCoroutines();
		}

		private IEnumerator HoldButtonCoroutine()
		{
			yield return new WaitForSeconds(2f);
			_errorMainView.ShowDebugErrorPage();
		}
	}
}
