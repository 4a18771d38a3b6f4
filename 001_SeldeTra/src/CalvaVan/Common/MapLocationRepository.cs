/*
 * Keeps the published map locations as MapLocation objects and finds one by id.
 */
using System.Collections.Generic;
using System.Linq;
using GalnoRex.Content;
using Common.Content;
using UnityEngine;

namespace Common.Repositories
{
    public sealed class MapLocationRepository : BaseRepository<MapLocationVO>
    {
        private System.Collections.Generic.HashSet<MapLocation> _locations = new System.Collections.Generic.HashSet<MapLocation>();


        [Zenject.Inject]
        public MapLocationRepository(GalnoRex.Content.ContentManager contentManager) : base(GalnoRex.Content.ContentType.map_location, contentManager)
        {
            InitialContentSync();
        }

        protected override void OnAddContentData(IEnumerable<MapLocationVO> content)
        {
            // Clearing first makes a repeat sync replace the earlier locations instead of adding
            // to them.
            _locations.Clear();
            foreach (MapLocationVO vo in content)
            {
                _locations.Add(new MapLocation(vo));
            }
        }


        /// <summary>
        /// Returns the stored set, not a copy.
        /// </summary>
        public System.Collections.Generic.IEnumerable<MapLocation> GetAllLocations() => _locations;


        /// <summary>
        /// Returns null for an unknown id, and for any id before the first sync has filled the set.
        /// </summary>
        public MapLocation GetLocationById(uint id) => _locations.FirstOrDefault(s => s.Id == id);
    }
}
