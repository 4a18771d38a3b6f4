/*
 * Exposes a GameVO's id, lock state, name, image, slug and country list through getters, with Url
 * mapped to the Android download link.
 */
using System.Collections.Generic;
using GalnoRex.Content;
using UnityEngine;

namespace Common.Content
{
    public class Game : IContentItem
    {
        private readonly GameVO _vo;

        public Game(GameVO vo)
        {
            _vo = vo;
        }

        public uint Id { get { return _vo.id; } }
        public bool Locked { get { return _vo.locked; } }
        public string Name { get { return _vo.name; } }
        public string Image { get { return _vo.image; } }
        /// <summary>
        /// Only the Android link is returned, whatever platform runs the app.
        /// </summary>
        public string Url { get { return _vo.downloadLinkAndroid; } }
        public string Slug { get { return _vo.slug; } }
        public List<string> AvailableInCountries { get { return _vo.available_in_countries; } }
    }
}
