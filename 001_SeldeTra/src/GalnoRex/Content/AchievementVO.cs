namespace GalnoRex.Content
{
	/// <summary>
	/// Unlocks sword_id when earned the way earn_method says.
	/// </summary>
	[System.Serializable]
	public class AchievementVO : ContentItem
	{
		/// <summary>
		/// type "acr" is earned by recognising the TV episode episode_id.
		/// </summary>
		[System.Serializable]
		public class EarnMethod
		{
			public string type;
			public uint episode_id;
		}

		public string image;
		public uint sword_id;
		public EarnMethod earn_method;
	}
}
