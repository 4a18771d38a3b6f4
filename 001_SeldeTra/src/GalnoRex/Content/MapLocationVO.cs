using System.Collections.Generic;

namespace GalnoRex.Content
{
	[System.Serializable]
	public class MapLocationVO : ContentItem
	{
		/// <summary>
		/// The landmark drawn on the world map; y grows downwards.
		/// </summary>
		[System.Serializable]
		public class Landmark
		{
			public float x;
			public float y;
			public string image;
		}

		public string image;
		/// <summary>
		/// The street view backgrounds, left to right.
		/// </summary>
		public List<string> tiles;
		public Landmark landmark;
	}
}
