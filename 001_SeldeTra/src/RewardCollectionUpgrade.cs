/*
 * A wrapper over a spray paint's backend data that exposes each field as a read-only property.
 * Unlike RewardCollection, Level here comes straight from the data and cannot be set.
 * TranslationId reads the data's translation_uuid field, and CoolDown is nullable.
 */
using GalnoRex.Content;

namespace Common.Content;

public sealed class RewardCollectionUpgrade : IContentItem
{
    RewardCollectionUpgradeVO _sprayPaintVo;

    public RewardCollectionUpgrade(RewardCollectionUpgradeVO sprayPaintVo)
    {
        _sprayPaintVo = sprayPaintVo;
    }

    public uint Id { get { return _sprayPaintVo.id; } }
    public bool Locked { get { return _sprayPaintVo.locked; } }
    public string Name { get { return _sprayPaintVo.name; } }
    public string Description { get { return _sprayPaintVo.description; } }
    public string Image { get { return _sprayPaintVo.image; } }
    public bool Ad { get { return _sprayPaintVo.ad; } }
    public int? CoolDown { get { return _sprayPaintVo.cool_down; } }
    public bool Common { get { return _sprayPaintVo.common; } }
    public bool Shop { get { return _sprayPaintVo.shop; } }
    public int Price { get { return _sprayPaintVo.price; } }
    public int MarketId { get { return _sprayPaintVo.market_id; } }
    public bool Localized { get { return _sprayPaintVo.localized; } }
    public string TranslationId { get { return _sprayPaintVo.translation_uuid; } }
    public int Level { get { return _sprayPaintVo.level; } }
}
