namespace GalnoRex.Content
{
	/// <summary>
	/// A spray paint that upgrades a chest to level.
	/// </summary>
	[System.Serializable]
	public class RewardCollectionUpgradeVO : ContentItem
	{
		public string image;
		public bool ad;
		public bool common;
		public bool shop;
		public int price;
		public bool localized;
		public string translation_uuid;
		public int level;
	}
}
