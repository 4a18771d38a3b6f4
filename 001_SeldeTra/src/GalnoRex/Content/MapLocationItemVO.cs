namespace GalnoRex.Content
{
	/// <summary>
	/// An item hidden in a street view; jobs place it.
	/// </summary>
	[System.Serializable]
	public class MapLocationItemVO : ContentItem
	{
		public string image;
	}
}
