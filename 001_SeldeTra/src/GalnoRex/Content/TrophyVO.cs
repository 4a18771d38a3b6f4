using System.Collections.Generic;

namespace GalnoRex.Content
{
	/// <summary>
	/// type selects the rule; count, level and the id and tag lists serve only some rules.
	/// </summary>
	[System.Serializable]
	public class TrophyVO : ContentItem
	{
		public string unlock_hint;
		public string image;
		public TrophyType type;
		public int count;
		public int level;
		public List<uint> swords;
		public List<uint> characters;
		public List<uint> mapLocations;
		public List<string> tags;
	}
}
