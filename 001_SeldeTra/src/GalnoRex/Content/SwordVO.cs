using System;
using System.Collections.Generic;

namespace GalnoRex.Content
{
	[Serializable]
	public class SwordVO : ContentItem
	{
		/// <summary>
		/// Where the sword comes from; kept as sent, the app reads none of it.
		/// </summary>
		[Serializable]
		public class Origin
		{
		}

		public string image;
		public string unlock_hint;
		public bool common;
		public bool shop;
		public int price;
		public bool ad;
		public string shieldColor;
		public string backgroundColor;
		public List<string> tags;
		public Origin origin;
		public List<Related> related;
		/// <summary>
		/// The sponsor texts and billboard image replace name, description and image between
		/// sponsored_start and sponsored_end.
		/// </summary>
		public bool sponsored;
		public DateTimeOffset? sponsored_start;
		public DateTimeOffset? sponsored_end;
		public string sponsor_name;
		public string sponsor_description;
		public string billboard_image;
	}
}
