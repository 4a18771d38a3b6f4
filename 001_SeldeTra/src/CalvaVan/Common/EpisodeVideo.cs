/*
 * Wraps a VideoVO as a read-only episode description. At construction it gathers the sword ids of
 * all choice parts into RelatedSwords. It then checks every plain video part for a URL and stores
 * the result in IsValid.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GalnoRex.Content;
using SeldeTra.VideoPlayerApp;

namespace Common.Content
{
    /// <summary>
    /// Read-only view of an episode; VideoController plays its parts and reports the sword picked
    /// at each choice point.
    /// </summary>
    public class EpisodeVideo : IVideoDescription, IContentItem
    {
        private VideoVO _vo;

        public readonly uint[] RelatedSwords;

        public EpisodeVideo(VideoVO vo)
        {
            _vo = vo;

            // Example: two choice parts with choices on swords 3 and 5, and then 7, give [3, 5,
            // 7]. Duplicates are kept and video parts add nothing. ToArray fixes the result, so
            // later edits to Parts do not change it.
            RelatedSwords = _vo.parts.Where(part => part.type == VideoVO.VideoType.choice)
                               .SelectMany(p => p.choices)
                               .Select(p => p.sword_id).ToArray();

            Validate(_vo.parts);
        }

        public uint Id { get { return _vo.id; } }
        public bool Locked { get { return _vo.locked; } }
        public string Title { get { return _vo.name; } }
        public string Description { get { return _vo.description; } }
        public string ThumbnailUrl { get { return _vo.image; } }
        public int Season { get { return _vo.season; } }
        public int Episode { get { return _vo.episode; } }
        public bool IsValid { get; set; }

        public List<VideoVO.RewardCombination> RewardCombinations { get { return _vo.rewards_combinations; } }
        public List<VideoVO.Part> Parts { get { return _vo.parts; } }

        private void Validate(List<VideoVO.Part> parts)
        {
            // Starts true and flips to false at the first video part whose URL is null or empty.
            // An empty parts list stays valid, and choice parts are never checked.
            IsValid = true;
            foreach (var part in parts)
            {
                if (part.type == VideoVO.VideoType.video && string.IsNullOrEmpty(part.videoUrl))
                {
                    IsValid = false;
                    break;
                }
            }
        }
    }
}
