using System.Collections.Generic;

namespace GalnoRex.Content
{
	[System.Serializable]
	public class CharacterVO : ContentItem
	{
		[System.Serializable]
		public class Polaroid
		{
			public string url;
		}

		public string full_description;
		public string alignment;
		public string quote;
		public string unlock_hint;
		public string keywords;
		public string image;
		public string unlocked_icon;
		public string locked_icon;
		public string alignment_image;
		public string vlog_image;
		public List<Polaroid> polaroids;
		public bool featured;
		/// <summary>
		/// A character that only speaks in dialogues and is left out of the contact list.
		/// </summary>
		public bool only_for_dialogues;
		public List<Related> related;
	}
}
