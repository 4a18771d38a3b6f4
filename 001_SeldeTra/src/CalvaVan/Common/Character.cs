/*
 * Wraps a CharacterVO for the content system and exposes its text and image fields as properties.
 * The constructor splits the VO's related entries by their type string into three id sequences. It
 * then marks the character valid only when all four required images are present.
 */
using System.Collections.Generic;
using System.Linq;
using GalnoRex.Content;
using UnityEngine;

namespace Common.Content
{
    public sealed class Character : IContentItem
    {
        private readonly CharacterVO _vo;
        public readonly IEnumerable<uint> RelatedCharacters;
        public readonly IEnumerable<uint> RelatedLocations;
        public readonly IEnumerable<uint> RelatedVideos;
        public Character(CharacterVO characterVo)
        {
            _vo = characterVo;
            
            // The Where and Select queries are deferred, so each enumeration rescans _vo.related
            // and reflects its current contents. Each entry's type is matched against the enum
            // member's name text, such as "map_location".
            RelatedCharacters = _vo.related.Where(r => r.type.Equals(ContentType.character.ToString())).Select(p => p.id);
            RelatedLocations = _vo.related.Where(r => r.type.Equals(ContentType.map_location.ToString())).Select(p => p.id);
            RelatedVideos = _vo.related.Where(r => r.type.Equals(ContentType.story.ToString())).Select(p => p.id);
            Validate();
        }

        public uint Id => _vo.id;
        public bool Locked => _vo.locked;
        public string Name => _vo.name;
        public string ShortBio => _vo.description;
        public string Bio => _vo.full_description;
        public string Alignment => _vo.alignment;
        public string Quote => _vo.quote;
        public string Hint => _vo.unlock_hint;
        public string ContactImage => _vo.unlocked_icon;
        public string LockedContactImage => _vo.locked_icon;
        public string FullImage => _vo.image;
        public string AlignmentImage => _vo.alignment_image;
        public string VlogImage => _vo.vlog_image;
        public List<CharacterVO.Polaroid> Polaroids => _vo.polaroids;
        public string Keyword => _vo.keywords;
        public bool Featured => _vo.featured;
        public bool HideInContactList => _vo.only_for_dialogues;
        /// <summary>
        /// Computed once in the constructor, but the public setter lets other code overwrite it.
        /// </summary>
        public bool IsValid { get; set; }

        private void Validate()
        {
            // Only null fails this check; an empty image string still counts as valid.
            IsValid = (ContactImage != null && LockedContactImage != null && FullImage != null && AlignmentImage != null);
        }
    }
}
