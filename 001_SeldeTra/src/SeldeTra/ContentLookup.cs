/*
 * Maps a content type and id to one repository call and returns a display name and an image
 * address from the item found. Each public getter runs that lookup on its own, so asking for both
 * the name and the image queries the repository twice.
 */
using Common.Repositories;
using GalnoRex.Content;
using Zenject;

namespace SeldeTra
{
    /// <summary>
    /// Name and image of a content item, looked up by its type in the repository that holds it. An
    /// unknown type or id gives null for both.
    /// </summary>
    public class ContentLookup
    {
        private readonly CharacterRepository _characterRepository;
        private readonly SwordRepository _swordRepository;
        private readonly VideoRepository _videoRepository;
        private readonly VlogRepository _vlogRepository;
        private readonly MapLocationRepository _mapLocationRepository;

        [Inject]
        public ContentLookup(CharacterRepository characterRepository, SwordRepository swordRepository, VideoRepository videoRepository,
            VlogRepository vlogRepository, MapLocationRepository mapLocationRepository)
        {
            _characterRepository = characterRepository;
            _swordRepository = swordRepository;
            _videoRepository = videoRepository;
            _vlogRepository = vlogRepository;
            _mapLocationRepository = mapLocationRepository;
        }

        public string GetNameForContent(uint id, ContentType type)
        {
            return Lookup(id, type).name;
        }

        public string GetImageUrlForContent(uint id, ContentType type)
        {
            return Lookup(id, type).imageUrl;
        }

        /// <summary>
        /// Each case takes its image from a different member: a character's contact image, an
        /// episode's or a vlog's thumbnail, and a sword's or a location's image.
        /// </summary>
        private (string name, string imageUrl) Lookup(uint id, ContentType type)
        {
            switch (type)
            {
                case ContentType.character:
                    var character = _characterRepository.GetCharacterById(id);
                    // The null-conditional reads turn a missing item into (null, null) instead of
                    // a NullReferenceException.
                    return (character?.Name, character?.ContactImage);
                case ContentType.sword:
                    var sword = _swordRepository.GetSwordById(id);
                    return (sword?.Name, sword?.ImageUrl);
                // The story type is answered from the video repository's episodes, and
                // character_video from the vlog repository.
                case ContentType.story:
                    var episode = _videoRepository.GetEpisodeById(id);
                    return (episode?.Title, episode?.ThumbnailUrl);
                case ContentType.character_video:
                    var vlog = _vlogRepository.GetVlogById(id);
                    return (vlog?.Title, vlog?.ThumbnailUrl);
                case ContentType.map_location:
                    var location = _mapLocationRepository.GetLocationById(id);
                    return (location?.Name, location?.ImageUrl);
                // Any type not listed above gives (null, null) and queries nothing.
                default:
                    return (null, null);
            }
        }
    }
}
