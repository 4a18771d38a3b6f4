using GalnoRex.Content;

namespace SeldeTra.Tutorial
{
	/// <summary>
	/// Wraps a content item so that tutorials read only its name and its video's path.
	/// </summary>
	public class TutorialVideo
	{
		private readonly TutorialVideoVO _vo;

		public TutorialVideo(TutorialVideoVO vo)
		{
			_vo = vo;
		}

		public string Name
		{
			get { return _vo.name; }
		}

		public string Url
		{
			get { return _vo.url; }
		}
	}
}
