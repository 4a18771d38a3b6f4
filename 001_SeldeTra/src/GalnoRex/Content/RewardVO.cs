namespace GalnoRex.Content
{
	/// <summary>
	/// One reward of a job, time game, daily reward slot or video combination. Which fields count
	/// depends on type: amount for credits, id for content, level for chests, upgrade_level for
	/// spray paint.
	/// </summary>
	[System.Serializable]
	public class RewardVO
	{
		public ContentType type;
		public uint id;
		public int amount;
		public int level;
		public int upgrade_level;
	}
}
