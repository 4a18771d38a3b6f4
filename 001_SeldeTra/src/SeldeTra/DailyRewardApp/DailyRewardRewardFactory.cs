/*
 * Turns a reward value into a reward view GameObject. It builds the event data type that each view
 * factory expects and calls the matching injected factory.
 */
using SeldeTra.RewardsApp.RewardViews;
using UnityEngine;
using Zenject;

namespace SeldeTra.DailyRewardApp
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
            SpraypaintRewardView.EventFactory spraypaintFactory)
		{
			_swordFactory = swordFactory;
			_contentItemFactory = contentItemFactory;
			_chestFactory = chestFactory;
            _creditsFactory = creditsFactory;
            _spraypaintFactory = spraypaintFactory;
        }

		public GameObject GetContentView(GalnoRex.Content.RewardVO reward)
		{
			// Credits carry the amount, swords carry the reward id, and characters carry the id
			// and type. Reward collections carry the id and level, and collection upgrades carry
			// only upgrade_level.
			switch (reward.type)
			{
			    case GalnoRex.Content.ContentType.credit:
			        var credit = new GalnoRex.EventsResponseVO.Event.CreditsData {amount = reward.amount};
			        return _creditsFactory.Create(credit).gameObject;

                case GalnoRex.Content.ContentType.sword:
			            var sword = new GalnoRex.EventsResponseVO.Event.SwordUnlockData {swordId = reward.id};
			            return _swordFactory.Create(sword).gameObject;

			    case GalnoRex.Content.ContentType.character:
			        var character = new GalnoRex.EventsResponseVO.Event.ContentItemUnlockData {contentItemId = reward.id, type = reward.type };
			        return _contentItemFactory.Create(character).gameObject;

			    case GalnoRex.Content.ContentType.reward_collection:
			        var reward_collection = new GalnoRex.EventsResponseVO.Event.RewardCollectionData { rewardCollectionId = reward.id, level = reward.level };
			        return _chestFactory.Create(reward_collection).gameObject;

                case GalnoRex.Content.ContentType.reward_collection_upgrade:
                        var spraypaint = new GalnoRex.EventsResponseVO.Event.RewardCollectionUpgradeData { level = reward.upgrade_level };
                        return _spraypaintFactory.Create(spraypaint).gameObject;

                // An unhandled type still returns an empty GameObject named after that type, so
                // the caller always has something to parent into a slot and the gap shows by name
                // in the hierarchy.
                default:
			        return new GameObject("UNKNOWN DAILY REWARD TYPE " + reward.type);
			}
		}
	}
}
