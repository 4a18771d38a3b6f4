/*
 * Switches a PageGroup between the episodes page and the vlogs page, and fires the matching
 * page-viewed signal on each switch, even when that page is already showing.
 */
using CalvaVan.Common;
using CalvaVan.Common.Signals;
using CalvaVan.Common.User;
using CalvaVan.SeldeTra.VideosApp;
using CalvaVan.UI;
using UnityEngine;
using Zenject;

namespace CalvaVan.SeldeTra.VideosApp
{
    public class VideosMainView : MonoBehaviour
    {
        [SerializeField] private PageGroup _pageGroup;
        [SerializeField] private Page _episodesPage;
        [SerializeField] private Page _vlogsPage;

        private EpisodesPageViewedSignal.Trigger _episodesPageViewedTrigger;
        private VlogsPageViewedSignal.Trigger _vlogsPageViewedTrigger;
        
        /// <summary>
        /// Zenject matches the two triggers by type, so their parameter order here does not matter.
        /// </summary>
        [Inject]
        private void Construct(VlogsPageViewedSignal.Trigger vlogsPageViewedTrigger,
            EpisodesPageViewedSignal.Trigger episodesPageViewedTrigger)
        {
            _episodesPageViewedTrigger = episodesPageViewedTrigger;
            _vlogsPageViewedTrigger = vlogsPageViewedTrigger;
        }
        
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
