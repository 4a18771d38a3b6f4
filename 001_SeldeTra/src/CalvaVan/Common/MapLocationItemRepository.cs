/*
 * Keeps the published map location items in a list, in the order the content manager delivers
 * them, and finds one by id.
 */
using System.Collections.Generic;
using System.Linq;
using GalnoRex.Content;
using Common.Content;

namespace Common.Repositories
{
    public sealed class MapLocationItemRepository : BaseRepository<MapLocationItemVO>
    {
        private System.Collections.Generic.List<LocationItem> _locationItems = new System.Collections.Generic.List<LocationItem>();


        [Zenject.Inject]
        public MapLocationItemRepository(GalnoRex.Content.ContentManager contentManager) : base(GalnoRex.Content.ContentType.map_location_item, contentManager)
        {
            InitialContentSync();
        }

        protected override void OnAddContentData(IEnumerable<MapLocationItemVO> content)
        {
            _locationItems.Clear();
            foreach (MapLocationItemVO vo in content)
            {
                _locationItems.Add(new LocationItem(vo));
            }
        }


        /// <summary>
        /// Returns the stored list itself. Callers see each later sync, which clears and refills
        /// this same instance, and any changes they make alter the repository.
        /// </summary>
        public List<LocationItem> GetAllLocationItems() => _locationItems;


        public LocationItem GetLocationItemOfId(uint id) => _locationItems.FirstOrDefault(item => item.Id == id);
    }
}
