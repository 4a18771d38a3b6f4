using System;
using System.Collections.Generic;

namespace GalnoRex.Content
{
	/// <summary>
	/// A minigame season between startDate and endDate, with reward tiers for the community's
	/// points and plays.
	/// </summary>
	[Serializable]
	public class CommunityGameVO : ContentItem
	{
		/// <summary>
		/// type is the name of a ContentType value, such as "sword".
		/// </summary>
		[Serializable]
		public class Reward
		{
			public string type;
			public uint id;
			public int amount;
			public int level;
		}

		[Serializable]
		public class RewardsInfo
		{
			public int threshold;
			public List<Reward> rewards;
		}

		public DateTimeOffset? startDate;
		public DateTimeOffset? endDate;
		public List<RewardsInfo> rewardsPoints;
		public List<RewardsInfo> rewardsPlays;
	}
}
