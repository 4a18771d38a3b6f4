/*
 * Opens the debug error page when the button is held for two seconds; releasing it earlier stops
 * the wait.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.EventSystems;
using Zenject;

public class ErrorDebugButton : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
{
    [SerializeField]
    private ErrorMainView _errorMainView;

    public void OnPointerDown(PointerEventData eventData)
    {
        StartCoroutine(HoldButtonCoroutine());
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        // Stops every coroutine on this component, and the hold timer is the only one it starts.
        StopAllCoroutines();
    }

    private IEnumerator HoldButtonCoroutine()
    {
        yield return new WaitForSeconds(2f);
        _errorMainView.ShowDebugErrorPage();
    }
}
