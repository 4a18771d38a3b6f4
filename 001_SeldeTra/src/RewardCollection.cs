/*
 * A wrapper over a chest's backend data that exposes each field as a read-only property. Level is
 * the exception: it is not taken from the data and is set by the code that uses the chest.
 */
using GalnoRex.Content;

namespace Common.Content;

public sealed class RewardCollection : IContentItem
{
    RewardCollectionVO _chestVo;

    public RewardCollection(RewardCollectionVO chestVo)
    {
        _chestVo = chestVo;
    }

    public uint Id { get { return _chestVo.id; } }
    public bool Locked { get { return _chestVo.locked; } }
    public string Name { get { return _chestVo.name; } }
    public string Description { get { return _chestVo.description; } }
    public string Image { get { return _chestVo.image; } }
    public bool Ad { get { return _chestVo.ad; } }
    public bool Shop { get { return _chestVo.shop; } }
    public int Price { get { return _chestVo.price; } }
    public int MarketId { get { return _chestVo.market_id; } }
    /// <summary>
    /// Stays 0 until assigned; ShopChestView sets it to 1, and ShopController sends it with the
    /// purchase.
    /// </summary>
    public int Level { get; set; }
    public uint? SkinId { get { return _chestVo.skin_id; } }
}
