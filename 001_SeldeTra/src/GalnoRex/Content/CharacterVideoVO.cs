namespace GalnoRex.Content
{
	/// <summary>
	/// A character's vlog: one clip.
	/// </summary>
	[System.Serializable]
	public class CharacterVideoVO : ContentItem
	{
		public string image;
		public string url;
		public uint? featuredCharacter;
	}
}
