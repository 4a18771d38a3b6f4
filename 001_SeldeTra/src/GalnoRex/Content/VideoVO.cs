using System.Collections.Generic;

namespace GalnoRex.Content
{
	/// <summary>
	/// An episode: its parts play in order, and at a choice part the player picks one of two
	/// swords, whose clip plays before the next part.
	/// </summary>
	[System.Serializable]
	public class VideoVO : ContentItem
	{
		public enum VideoType
		{
			video,
			choice
		}

		[System.Serializable]
		public class Choice
		{
			public string videoUrl;
			public uint sword_id;
		}

		[System.Serializable]
		public class Part
		{
			public VideoType type;
			/// <summary>
			/// For a choice part, the clip that loops while the player picks.
			/// </summary>
			public string videoUrl;
			public List<Choice> choices;
		}

		/// <summary>
		/// The rewards for one combination of picked swords.
		/// </summary>
		[System.Serializable]
		public class RewardCombination
		{
			public List<RewardVO> rewards;
			public string combination;
		}

		public string image;
		public int season;
		public int episode;
		public List<Part> parts;
		public List<RewardCombination> rewards_combinations;
	}
}
