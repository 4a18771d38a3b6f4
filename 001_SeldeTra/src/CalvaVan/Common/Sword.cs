/*
 * Wraps a SwordVO as a read-only content item, passing most fields straight through. Name,
 * description and image switch to their sponsor versions while a sponsorship window is open, and
 * the current UTC time is checked on every read. The constructor splits the VO's related entries
 * by content type into id sequences. Stories are exposed as videos and character videos as vlogs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GalnoRex.Content;

namespace Common.Content
{
    public sealed class Sword : IContentItem
    {
        private SwordVO _swordVo;
        
        public Sword(SwordVO swordVo)
        {
            _swordVo = swordVo;
            
            // Each of these is a deferred LINQ query over swordVo.related, so it is evaluated
            // again on every enumeration. Types are matched against the enum names by exact string
            // comparison, and an entry that matches none of the five names appears in no sequence.
            RelatedGames = swordVo.related.Where(r => r.type.Equals(ContentType.game.ToString())).Select(p => p.id);
            RelatedEpisodes = swordVo.related.Where(r => r.type.Equals(ContentType.episode.ToString())).Select(p => p.id);
            RelatedVideos = swordVo.related.Where(r => r.type.Equals(ContentType.story.ToString())).Select(p => p.id);
            RelatedVlogs = swordVo.related
                          .Where(r => r.type.Equals(ContentType.character_video.ToString())).Select(p => p.id);
            RelatedCharacters = swordVo.related.Where(r => r.type.Equals(ContentType.character.ToString()))
                                       .Select(p => p.id);
        }

        public uint Id => _swordVo.id;
        /// <summary>
        /// Returns true whatever the VO contains.
        /// </summary>
        public bool Locked => true;
        public string Name => IsSponsorShipActive ? _swordVo.sponsor_name : _swordVo.name;
        public string Description => IsSponsorShipActive ? _swordVo.sponsor_description : _swordVo.description;
        public string ImageUrl => IsSponsorShipActive ? _swordVo.billboard_image : _swordVo.image;
        public bool Common => _swordVo.common;

        public bool Shop => _swordVo.shop;
        public int Price => _swordVo.price;
        public string ShieldColor => _swordVo.shieldColor;
        public string BackgroundColor => _swordVo.backgroundColor;
        public bool IsSponsored => _swordVo.sponsored;

        /// <summary>
        /// True only when the sword is flagged sponsored and both the start and end are set. The
        /// window includes both ends, so a read at exactly the end instant still counts as active.
        /// Because the getter reads the clock each time, two successive reads of Name can differ if
        /// the window closes between them.
        /// </summary>
        public bool IsSponsorShipActive
        {
            get
            {
                if (!IsSponsored
                 || !_swordVo.sponsored_start.HasValue
                 || !_swordVo.sponsored_end.HasValue)
                {
                    return false;
                }
                
                var utcNow = DateTimeOffset.UtcNow;
                
                return utcNow >= _swordVo.sponsored_start.Value && utcNow <= _swordVo.sponsored_end.Value;
            }
        }

        public bool IsAd => _swordVo.ad;
        public List<string> Tags => _swordVo.tags;
        public SwordVO.Origin Origin => _swordVo.origin;
        public string UnlockHint => _swordVo.unlock_hint;

        public IEnumerable<uint> RelatedGames { get; private set; }
        public IEnumerable<uint> RelatedEpisodes { get; private set; }
        public IEnumerable<uint> RelatedVideos { get; private set; }
        public IEnumerable<uint> RelatedVlogs { get; private set; }
        public IEnumerable<uint> RelatedCharacters { get; private set; }
    }
}
