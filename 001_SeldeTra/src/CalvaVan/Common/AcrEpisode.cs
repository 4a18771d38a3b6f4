/*
 * Read-only wrapper that exposes an AcrEpisodeVO's fields as content-item properties; Cooldown
 * passes the nullable cool_down through unchanged.
 */
using GalnoRex.Content;

namespace Common.Content
{
    public class AcrEpisode : IContentItem
    {
        private readonly AcrEpisodeVO _vo;

        public AcrEpisode(AcrEpisodeVO vo)
        {
            _vo = vo;
        }

        public uint Id => _vo.id;
        public bool Locked => _vo.locked;
        public string Image => _vo.image;
        public int? Cooldown => _vo.cool_down;
        public string AcrCode => _vo.acr_code;
    }
}
