using System;

namespace GalnoRex.Content
{
	/// <summary>
	/// Serializable fields every content item carries, and the small types several content VOs
	/// share. Field names match the serialized keys, which is why they use snake case.
	/// </summary>
	[Serializable]
	public class ContentItem : IContentItemVO
	{
		/// <summary>
		/// The rule a trophy's progress is computed by.
		/// </summary>
		public enum TrophyType
		{
			collect_swords,
			collect_all_swords_with_tag,
			collect_swords_with_level,
			collect_specific_swords,
			meet_characters,
			meet_specific_characters,
			discover_map_locations,
			discover_specific_map_locations,
			complete_time_games,
			complete_jobs,
			watch_character_videos,
			watch_episodes,
			collect_daily_rewards,
			upgrade_reward_collections
		}

		/// <summary>
		/// A link to another content item; type is the name of a ContentType value, such as
		/// "character".
		/// </summary>
		[Serializable]
		public class Related
		{
			public string type;
			public uint id;
		}

		public uint id { get; set; }
		public string name { get; set; }
		public string description { get; set; }
		public int market_id { get; set; }
		public bool locked { get; set; }
		public int? cool_down { get; set; }
		/// <summary>
		/// Null means published; a future instant keeps the item out of the repositories.
		/// </summary>
		public DateTimeOffset? publish_start { get; set; }
	}
}
