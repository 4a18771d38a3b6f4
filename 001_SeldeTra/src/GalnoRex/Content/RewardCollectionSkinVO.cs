using System.Collections.Generic;

namespace GalnoRex.Content
{
	/// <summary>
	/// The images of a chest skin, one set per chest level.
	/// </summary>
	[System.Serializable]
	public class RewardCollectionSkinVO : ContentItem
	{
		[System.Serializable]
		public class SkinImages
		{
			public int level;
			public string bottom_image;
			public string top_closed_image;
			public string top_open_image;
			public string lock_image;
		}

		public List<SkinImages> skins;
	}
}
