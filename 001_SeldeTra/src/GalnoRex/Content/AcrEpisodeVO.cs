namespace GalnoRex.Content
{
	/// <summary>
	/// A TV episode the listener can recognise by its audio code.
	/// </summary>
	[System.Serializable]
	public class AcrEpisodeVO : ContentItem
	{
		public string image;
		public string acr_code;
	}
}
