using GalnoRex;
using GalnoRex.Content;
using GalnoRex.EventsResponseVO;
using SeldeTra.RewardOverlay;
using UnityEngine;
using Zenject;

namespace CalvaVan.SeldeTra.DailyReward
{
	public class DailyRewardRewardFactory
	{
		private readonly SwordRewardView.EventFactory _swordFactory;
		private readonly ContentItemRewardView.EventFactory _contentItemFactory;
		private readonly ChestRewardView.EventFactory _chestFactory;
		private readonly CreditsRewardView.EventFactory _creditsFactory;
		private readonly SpraypaintRewardView.EventFactory _spraypaintFactory;

		[Inject]
		public DailyRewardRewardFactory(
			SwordRewardView.EventFactory swordFactory,
			ContentItemRewardView.EventFactory contentItemFactory,
			ChestRewardView.EventFactory chestFactory,
			CreditsRewardView.EventFactory creditsFactory,
			SpraypaintRewardView.EventFactory spraypaintFactory
		)
		{
			_swordFactory = swordFactory;
			_contentItemFactory = contentItemFactory;
			_chestFactory = chestFactory;
			_creditsFactory = creditsFactory;
			_spraypaintFactory = spraypaintFactory;
		}

		/// <summary>
		/// Picks one of five injected view factories by reward type and fills its event data from
		/// the reward's amount, id, level or upgrade_level. The daily reward screen uses it to fill
		/// each slot.
		/// </summary>
		public GameObject GetContentView(RewardVO reward)
		{
			switch (reward.type)
			{
				case ContentType.credit:
					return _creditsFactory.Create(new Event.CreditsData {amount = reward.amount}).gameObject;
				case ContentType.sword:
					var swordData = new Event.SwordUnlockData
					{
						swordId = reward.id
					};
					return _swordFactory.Create(swordData).gameObject;
				// Only the character type uses the content item view, and the type is passed along
				// with the id.
				case ContentType.character:
					return _contentItemFactory
						.Create(new Event.ContentItemUnlockData {contentItemId = reward.id, type = reward.type})
						.gameObject;
				case ContentType.reward_collection:
					return _chestFactory
						.Create(new Event.RewardCollectionData {rewardCollectionId = reward.id, level = reward.level})
						.gameObject;
				case ContentType.reward_collection_upgrade:
					// Upgrades use only upgrade_level; the reward id is not read.
					return _spraypaintFactory.Create(new Event.RewardCollectionUpgradeData {level =  reward.upgrade_level}).gameObject;
				default:
					// Unhandled types still return an empty named object, so the caller always
					// gets a GameObject to parent.
					return new GameObject("UNKNOWN DAILY REWARD TYPE " + reward.type.ToString());
			}
		}
	}
}
