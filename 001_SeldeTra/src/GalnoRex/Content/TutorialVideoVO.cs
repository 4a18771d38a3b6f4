namespace GalnoRex.Content
{
	public class TutorialVideoVO : IContentItemVO
	{
		public TutorialVideoVO() {}

		/// <summary>
		/// The video's path under the uploads' video/ folder, such as "tutorial_start.mp4".
		/// </summary>
		public string url { get; set; }
		public uint id { get; set; }
		/// <summary>
		/// This is the name that the intro sequence asks for, "start" or "end".
		/// </summary>
		public string name { get; set; }
		public string description { get; set; }
		public int market_id { get; set; }
		public bool locked { get; set; }
		public int? cool_down { get; set; }
		public global::System.DateTimeOffset? publish_start { get; set; }
	}
}
