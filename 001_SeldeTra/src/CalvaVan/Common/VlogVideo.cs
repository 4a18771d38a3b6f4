using GalnoRex.Content;
using SeldeTra.VideoPlayerApp;
using UnityEngine;

namespace Common.Content {
    /// <summary>
    /// Read-only view of a character video; VideoController plays it as a one-clip sequence and
    /// reports start, stop and completion.
    /// </summary>
    public class VlogVideo : IVideoDescription, IContentItem {
        private readonly CharacterVideoVO _characterVideoVO;

        public VlogVideo(CharacterVideoVO characterVideoVO) {
            _characterVideoVO = characterVideoVO;
        }

        public uint Id => _characterVideoVO.id;
        public bool Locked => _characterVideoVO.locked;

        public string Title => _characterVideoVO.name;

        public string Description => _characterVideoVO.description;

        public string ThumbnailUrl => _characterVideoVO.image;

        public string VideoUrl => _characterVideoVO.url;

        public uint? CharacterId => _characterVideoVO.featuredCharacter;
    }
}
