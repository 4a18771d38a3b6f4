/*
 * Translates PageGroup's CurrentPageChanged into two inspector UnityEvents for one chosen page.
 */
using UnityEngine;
using UnityEngine.Events;

namespace CalvaVan.UI
{
    /// <summary>
    /// Watches a page group for one page: ActivatedEvent when that page becomes current, DeactivatedEvent when
    /// another page (or none) does. Tab buttons use it.
    /// </summary>
    public class PageGroupObserver : MonoBehaviour
    {
        [SerializeField]
        private PageGroup _pageGroup;
        [SerializeField]
        private Page _page;
        [SerializeField]
        private UnityEvent _activatedEvent = new UnityEvent();
        [SerializeField]
        private UnityEvent _deactivatedEvent = new UnityEvent();

        public UnityEvent ActivatedEvent
        {
            get { return _activatedEvent; }
        }

        public UnityEvent DeactivatedEvent
        {
            get { return _deactivatedEvent; }
        }

        private void Awake()
        {
            if (_pageGroup != null)
            {
                // Subscribed in Awake so it also hears the start page that PageGroup.Start sets,
                // when both are active at load.
                _pageGroup.CurrentPageChanged += HandleCurrentPageChanged;
            }
        }

        private void OnDestroy()
        {
            if (_pageGroup != null)
            {
                // Unsubscribing stops the group from calling a destroyed observer.
                _pageGroup.CurrentPageChanged -= HandleCurrentPageChanged;
            }
        }

        private void HandleCurrentPageChanged(Page page)
        {
            // The group raises the event on every SetCurrentPage, even when the page is already
            // current, so ActivatedEvent can repeat; HideAll passes null, which matches only when
            // _page is unset.
            if (page == _page)
            {
                _activatedEvent.Invoke();
            }
            else
            {
                _deactivatedEvent.Invoke();
            }
        }
    }
}
