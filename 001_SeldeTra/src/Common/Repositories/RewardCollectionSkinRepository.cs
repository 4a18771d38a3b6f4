/*
 * Keeps a wrapped RewardCollectionSkin for each skin record the content manager delivers, and
 * finds skins by id.
 */
using System.Collections.Generic;
using System.Linq;
using Common.Content;
using GalnoRex.Content;
using Zenject;

namespace Common.Repositories
{
	/// <summary>
	/// Holds the published chest skins.
	/// </summary>
	public sealed class RewardCollectionSkinRepository : BaseRepository<RewardCollectionSkinVO>
	{
		private readonly HashSet<RewardCollectionSkin> _skins = new HashSet<RewardCollectionSkin>();

		[Inject]
		public RewardCollectionSkinRepository(ContentManager contentManager) : base(ContentType.reward_collection_skin, contentManager)
		{
			InitialContentSync();
		}

		protected override void OnAddContentData(IEnumerable<RewardCollectionSkinVO> content)
		{
			// Cleared first, so each delivery replaces the whole set rather than adding to it.
			_skins.Clear();
			foreach (var vo in content)
			{
				_skins.Add(new RewardCollectionSkin(vo));
			}
		}

		public IEnumerable<RewardCollectionSkin> GetAllSkins() => _skins;

		/// <summary>
		/// Null when no skin has the id; this is a linear scan over the set.
		/// </summary>
		public RewardCollectionSkin GetSkinWithId(uint id) => _skins.FirstOrDefault(s => s.Id == id);
	}
}
