namespace GalnoRex.Content
{
	/// <summary>
	/// One line a character says.
	/// </summary>
	[System.Serializable]
	public class DialogueVO
	{
		public uint characterId;
		public string message;
	}
}
