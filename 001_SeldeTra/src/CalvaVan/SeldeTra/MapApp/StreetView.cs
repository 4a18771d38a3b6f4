/*
 * Builds a horizontal street panorama for one map location. If the player's active map-item task
 * points at that location, it also places the task's item in the scene. SetStreetView is the entry
 * point: it stores the location, fires the explored signal, rebuilds the background parts and then
 * places the job item. While enabled, the view listens for content updates and rebuilds the job
 * item when the updated id is the active job's id. Disabling the view drops the stored location,
 * so SetStreetView must run again before the job item can be placed.
 */
using GalnoRex.Content;
using CalvaVan.Common;
using CalvaVan.Common.Signals;
using CalvaVan.SeldeTra.ForHireApp;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace CalvaVan.SeldeTra.MapApp
{
    public class StreetView : MonoBehaviour
    {
        [SerializeField]
        private ScrollRect _streetViewScrollRect;

        private StreetViewPart.Factory _streetViewFactory;
        private MapLocationItemRepository _locationItemRepository;
        private PlayerJobController _playerJobController;
        private StreetViewItem.Factory _streetViewItemFactory;
        private MapLocationExploredSignal.Trigger _exploredTrigger;
        private ContentUpdatedSignal _contentUpdatedSignal;
        /// <summary>
        /// This is the location currently shown. SetJobLocation compares task ids against it.
        /// </summary>
        private MapLocation _location;
        /// <summary>
        /// Holds the last job item created, so a content update can destroy that item before
        /// creating a new one.
        /// </summary>
        private RectTransform _jobItem;

        [Inject]
        private void Construct(PlayerJobController playerJobController,
            StreetViewPart.Factory streetViewFactory,
            MapLocationItemRepository locationItemRepository,
            StreetViewItem.Factory streetViewItemFactory,
            MapLocationExploredSignal.Trigger exploredTrigger,
            ContentUpdatedSignal contentUpdatedSignal)
        {
            _playerJobController = playerJobController;
            _streetViewFactory = streetViewFactory;
            _streetViewItemFactory = streetViewItemFactory;
            _exploredTrigger = exploredTrigger;
            _locationItemRepository = locationItemRepository;
            _contentUpdatedSignal = contentUpdatedSignal;
        }

        private void OnEnable()
        {
            _contentUpdatedSignal.Event += HandleContentUpdated;
        }

        private void OnDisable()
        {
            _contentUpdatedSignal.Event -= HandleContentUpdated;
            _location = null;
        }

        /// <summary>
        /// Updates for any content other than the active job are ignored.
        /// </summary>
        private void HandleContentUpdated(uint id)
        {
            var job = _playerJobController.GetActiveJob();

            if (job != null && id == job.Id)
            {
                if (_jobItem != null)
                {
                    Destroy(_jobItem.gameObject);
                }
                SetJobLocation();
            }
        }

        public void SetStreetView(MapLocation location)
        {
            _location = location;
            _exploredTrigger.Fire(_location);
            SetStreet();
            SetJobLocation();
        }

        /// <summary>
        /// The content's children are cleared before the parts are added. That includes an earlier
        /// job item, so SetJobLocation must run after this method. Parts are added in list order,
        /// and the scroll is then centred horizontally.
        /// </summary>
        private void SetStreet()
        {
            _streetViewScrollRect.content.DestroyAllChildren();

            var street = _location.StreetBackgrounds;

            for (int i = 0; i < street.Count; i++)
            {
                var streetElement = _streetViewFactory.Create(street[i]);
                streetElement.transform.SetParent(_streetViewScrollRect.content, false);
            }

            _streetViewScrollRect.horizontalNormalizedPosition = 0.5f;
        }

        /// <summary>
        /// Nothing is placed when there is no active map-item task or when the task belongs to
        /// another location.
        /// </summary>
        private void SetJobLocation()
        {
            var job = _playerJobController.GetActiveMapItemTask();
            if (job != null && job.map_location_id == _location.Id)
            {
                CreateJobItem(job);
            }
        }

        /// <summary>
        /// If the repository has no item for the task, a warning is logged and nothing is created.
        /// </summary>
        private void CreateJobItem(JobVO.Task task)
        {
            var locationItem = _locationItemRepository.GetLocationItemOfId(task.content_item_id);

            if (locationItem != null)
            {
                var image = locationItem.Image;
                var streetItem = _streetViewItemFactory.Create(image, task.content_item_id, task.static_item);
                var rect = streetItem.GetComponent<RectTransform>();
                _jobItem = rect;
                rect.SetParent(_streetViewScrollRect.content, false);

                // Task coordinates have their y negated before use, so a task at (300, 120) is
                // anchored at (300, -120).
                var position = new Vector2(task.position_x, task.position_y * -1);
                // A task at exactly (0, 0) counts as having no position. It is then centred on the
                // content: for a 2000 by 600 content area, that gives (1000, -300).
                if (position == Vector2.zero)
                {
                    Debug.LogWarning("No postion found for the location item, setting it to the center");
                    position = _streetViewScrollRect.content.rect.size / 2;
                    position.y *= -1;
                }

                rect.anchoredPosition = position;
            }
            else
            {
                Debug.LogWarning("No location item found");
            }
        }
    }
}
