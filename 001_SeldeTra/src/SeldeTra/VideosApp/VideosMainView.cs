/*
 * Switches the videos screen between its episodes page and its vlogs page in a PageGroup. After
 * each switch it fires the matching page-viewed signal.
 */
using CalvaVan.UI;
using UnityEngine;
using Zenject;

namespace SeldeTra.VideosApp
{
    public class VideosMainView : MonoBehaviour 
    {
        [SerializeField]
        private PageGroup _pageGroup;

        [SerializeField]
        private Page _episodesPage;

        [SerializeField]
        private Page _vlogsPage;

        private EpisodesPageViewedSignal.Trigger _episodesPageViewedTrigger;
        private VlogsPageViewedSignal.Trigger _vlogsPageViewedTrigger;

        [Inject]
        private void Construct(
            VlogsPageViewedSignal.Trigger vlogsPageViewedTrigger,
            EpisodesPageViewedSignal.Trigger episodesPageViewedTrigger)
        {
            _episodesPageViewedTrigger = episodesPageViewedTrigger;
            _vlogsPageViewedTrigger = vlogsPageViewedTrigger;
        }

        /// <summary>
        /// The signal fires on every call, even when the episodes page is already current, since
        /// nothing compares against the current page.
        /// </summary>
        public void ShowEpisodeList()
        {
            _pageGroup.SetCurrentPage(_episodesPage);
            _episodesPageViewedTrigger.Fire();
        } 

        public void ShowVlogList()
        {
            _pageGroup.SetCurrentPage(_vlogsPage);
            _vlogsPageViewedTrigger.Fire();
        }
    }
}
