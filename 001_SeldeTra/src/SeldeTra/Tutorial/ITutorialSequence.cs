namespace SeldeTra.Tutorial
{
	/// <summary>
	/// A tutorial sequence; its id keys its saved progress.
	/// </summary>
	public interface ITutorialSequence
	{
		string GetId();
	}
}
