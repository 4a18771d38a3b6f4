using System.Collections.Generic;

namespace GalnoRex.Content
{
	/// <summary>
	/// An adventure job; duration is in seconds.
	/// </summary>
	[System.Serializable]
	public class TimeGameVO : ContentItem
	{
		public string image;
		public int duration;
		public List<RewardVO> rewards;
	}
}
