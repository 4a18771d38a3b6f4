/*
 * Exposes a MapLocationItemVO's id, lock state and image through getters without exposing the
 * value object itself.
 */
using GalnoRex.Content;
using UnityEngine;

namespace Common.Content
{
    public class LocationItem : IContentItem
    {
        private readonly MapLocationItemVO _vo;

        public LocationItem(MapLocationItemVO vo)
        {
            _vo = vo;
        }

        public uint Id { get { return _vo.id; } }
        public bool Locked { get { return _vo.locked; } }
        public string Image { get { return _vo.image; } }
    }
}
