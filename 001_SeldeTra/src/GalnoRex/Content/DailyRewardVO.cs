using System.Collections.Generic;

namespace GalnoRex.Content
{
	/// <summary>
	/// The slots of a daily reward; the player picks one slot a day.
	/// </summary>
	[System.Serializable]
	public class DailyRewardVO : ContentItem
	{
		[System.Serializable]
		public class Slot
		{
			public int slotNumber;
			public RewardVO reward;
		}

		public List<Slot> slots;
	}
}
