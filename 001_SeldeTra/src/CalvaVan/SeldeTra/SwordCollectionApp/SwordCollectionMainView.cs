/*
 * Drives the sword collection screen through a PageGroup that switches between the list page and
 * the detail page. Start fills the list once from the controller's owned swords, with each row
 * made by the injected factory. A row tap, or launch args carrying a sword id, reaches
 * ShowSwordDetails, which makes the detail page current and hands the sword to the detail view.
 */
using CalvaVan.UI;
using Common.Content;
using Common.Repositories;
using SeldeTra;
using UnityEngine;
using Zenject;

namespace CalvaVan.SeldeTra.SwordCollectionApp
{
    /// <summary>
    /// The sword collection app: the player's swords on the list page, and a sword's detail page
    /// opened from its row or from the app's launch args.
    /// </summary>
    public class SwordCollectionMainView : MonoBehaviour
    {
        [SerializeField] private PageGroup _pageGroup;
        [SerializeField] private Page _swordsPage;
        [SerializeField] private Page _swordDetailPage;
        [SerializeField] private RectTransform _swordList;
        [SerializeField] private SwordDetailView _swordDetailView;

        private SwordAppController _swordAppController;
        private SwordRepository _swordRepository;
        private SwordListItemView.Factory _swordListItemViewFactory;
        private MySwordsPageViewedSignal.Trigger _mySwordsPageViewedTrigger;

        [Inject]
        private void Construct(SwordAppController swordAppController, SwordRepository swordRepository,
            SwordListItemView.Factory swordListItemViewFactory, MySwordsPageViewedSignal.Trigger mySwordsPageViewedTrigger)
        {
            _swordAppController = swordAppController;
            _swordRepository = swordRepository;
            _swordListItemViewFactory = swordListItemViewFactory;
            _mySwordsPageViewedTrigger = mySwordsPageViewedTrigger;
        }

        /// <summary>
        /// Runs once, so the list holds the swords owned when the view started.
        /// </summary>
        void Start()
        {
            foreach (var sword in _swordAppController.GetOwnedSwords())
            {
                // Passing false keeps the prefab's local layout instead of its world position, so
                // the list's layout places the row.
                _swordListItemViewFactory.Create(sword).transform.SetParent(_swordList, false);
            }
            _mySwordsPageViewedTrigger.Fire();
        }

        public void OnLoadedAppWithArgs(QuavaVioLaunchArgs appLaunchArgs)
        {
            // Args of any other type, or null, leave the page as it is.
            var swordAppLaunchArgs = appLaunchArgs as SwordAppLaunchArgs;
            if (swordAppLaunchArgs != null)
            {
                var sword = _swordRepository.GetSwordById(swordAppLaunchArgs.SwordId);
                if (sword != null)
                {
                    ShowSwordDetails(sword);
                }
                else
                {
                    // An unknown id keeps the current page and only logs.
                    Debug.LogWarning("OnLoadedAppWithArgs:: No Sword found");
                }
            }
        }

        public void ShowSwords()
        {
            _pageGroup.SetCurrentPage(_swordsPage);
        }

        public void ShowSwordDetails(Sword sword)
        {
            // The detail page becomes current first, so CurrentPageChanged listeners see it before
            // the view is filled.
            _pageGroup.SetCurrentPage(_swordDetailPage);
            _swordDetailView.SetSword(sword);
        }
    }
}
