using System.Collections.Generic;

namespace GalnoRex.Content
{
	[System.Serializable]
	public class GameVO : ContentItem
	{
		public string slug;
		public string image;
		public string downloadLinkAndroid;
		/// <summary>
		/// Country codes, such as "US".
		/// </summary>
		public List<string> available_in_countries;
	}
}
