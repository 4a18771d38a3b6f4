/*
 * Content record for one tutorial dialogue entry: the tag that TutorialDialogueRepository matches
 * lookups against, the dialogue lines shown under it, and common content-item fields.
 */
using System.Collections.Generic;

namespace GalnoRex.Content
{
	public class TutorialDialogueVO : IContentItemVO
	{
		public TutorialDialogueVO() {}
		
		public string tag { get; set; }
		public List<DialogueVO> dialogues { get; set; }
		public uint id { get; set; }
		public string name { get; set; }
		public string description { get; set; }
		public int market_id { get; set; }
		public bool locked { get; set; }
		public int? cool_down { get; set; }
		public global::System.DateTimeOffset? publish_start { get; set; }
	}
}
