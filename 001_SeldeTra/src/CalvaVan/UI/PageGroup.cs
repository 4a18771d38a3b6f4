using System;
using System.Collections.Generic;
using System.Linq;
using RSG;
using UnityEngine;

namespace CalvaVan.UI
{
    /// <summary>
    /// Keeps one of its pages (the Page components on its direct children) current: showing a page hides the
    /// others. Until a page is set, Start shows the start page (or hides all when there is none).
    /// </summary>
    public class PageGroup : MonoBehaviour
    {
        [SerializeField]
        private Page _startPage;

        private bool _hasSwitched;

        /// <summary>
        /// Raised with the new current page, or null once all pages are hidden.
        /// </summary>
        public event Action<Page> CurrentPageChanged = page => { };

        public Page CurrentPage { get; private set; }

        private void Start()
        {
            if (!_hasSwitched)
            {
                SetStartPage();
            }
        }

        public void SetStartPage()
        {
            if (_startPage != null)
            {
                SetCurrentPage(_startPage);
            }
            else
            {
                HideAll();
            }
        }

        /// <summary>
        /// Hides every other page with tweenOut and shows the page with tweenIn (null: the pages' own tweens).
        /// </summary>
        public void SetCurrentPage(Page page, PageTweenSettings tweenIn = null, PageTweenSettings tweenOut = null)
        {
            _hasSwitched = true;
            foreach (Page other in GetPages().Where(p => p != page))
            {
                other.Hide(tweenOut);
            }
            CurrentPage = page;
            page.Show(tweenIn);
            CurrentPageChanged(page);
        }

        public void HideAll(PageTweenSettings tweenOut = null)
        {
            HideAllPages(tweenOut);
        }

        /// <summary>
        /// Resolves once every page has played its tween out.
        /// </summary>
        public IPromise HideAllPromise()
        {
            return HideAllPages(null);
        }

        private IPromise HideAllPages(PageTweenSettings tweenOut)
        {
            _hasSwitched = true;
            IPromise hidden = Promise.All(GetPages().Select(p => p.Hide(tweenOut)).ToList());
            CurrentPage = null;
            CurrentPageChanged(null);
            return hidden;
        }

        private List<Page> GetPages()
        {
            var pages = new List<Page>();
            foreach (Transform child in transform)
            {
                Page page = child.GetComponent<Page>();
                if (page != null)
                {
                    pages.Add(page);
                }
            }
            // A page shown from elsewhere in the hierarchy still counts while it is current.
            if (CurrentPage != null && !pages.Contains(CurrentPage))
            {
                pages.Add(CurrentPage);
            }
            return pages;
        }
    }
}
