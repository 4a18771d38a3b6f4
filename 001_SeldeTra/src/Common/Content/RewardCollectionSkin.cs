using System.Collections.Generic;
using System.Linq;
using GalnoRex.Content;

namespace Common.Content
{
	/// <summary>
	/// Read-only view of a chest skin: one image set per chest level.
	/// </summary>
	public sealed class RewardCollectionSkin
	{
		private readonly RewardCollectionSkinVO _vo;

		public RewardCollectionSkin(RewardCollectionSkinVO vo)
		{
			_vo = vo;
		}

		public uint Id => _vo.id;
		public IList<RewardCollectionSkinVO.SkinImages> Skins => _vo.skins;

		public bool HasSkinWithLevel(int level) => _vo.skins.Any(s => s.level == level);

		/// <summary>
		/// Returns null when no image set has the level.
		/// </summary>
		public RewardCollectionSkinVO.SkinImages GetSkinWithLevel(int level) => _vo.skins.FirstOrDefault(s => s.level == level);
	}
}
