namespace GalnoRex.Content
{
	/// <summary>
	/// A chest; skin_id names its RewardCollectionSkinVO, null for the built-in look.
	/// </summary>
	[System.Serializable]
	public class RewardCollectionVO : ContentItem
	{
		public string image;
		public bool ad;
		public bool shop;
		public int price;
		public uint? skin_id;
	}
}
