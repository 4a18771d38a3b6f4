/*
 * Read-only wrapper over a MapLocationVO that MapApp views use for a location's id, text, image
 * URLs, street tiles and landmark. Each property except LandmarkPosition reads the VO again on
 * every access. LandmarkPosition is computed once in the constructor and can be reassigned later.
 */
using System.Collections.Generic;
using GalnoRex.Content;
using UnityEngine;

namespace Common.Content
{
    public class MapLocation : IContentItem
    {
        private readonly MapLocationVO _vo;

        public MapLocation(MapLocationVO vo)
        {
            _vo = vo;
            // The landmark's y coordinate is negated, so a landmark at (120, 45) is stored as
            // (120, -45); x keeps its value.
            LandmarkPosition = new Vector2(_vo.landmark.x, _vo.landmark.y * -1);
        }

        public uint Id
        {
            get
            {
                return _vo.id;
            }
        }
        public bool Locked
        {
            get
            {
                return _vo.locked;
            }
        }

        public string Name
        {
            get
            {
                return _vo.name;
            }
        }

        public string Description
        {
            get
            {
                return _vo.description;
            }
        }

        public string ImageUrl
        {
            get
            {
                return _vo.image;
            }
        }

        public List<string> StreetBackgrounds
        {
            get
            {
                // Returns the VO's own list, so any change made through it also changes the VO.
                return _vo.tiles;
            }
        }

        public string LandmarkImage
        {
            get
            {
                return _vo.landmark.image;
            }
        }

        public Vector2 LandmarkPosition { get; set; }
    }
}
