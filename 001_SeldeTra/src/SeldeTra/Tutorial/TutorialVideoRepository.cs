using System.Collections.Generic;
using System.Linq;
using GalnoRex.Content;
using Common.Repositories;
using Zenject;

namespace SeldeTra.Tutorial
{
	public sealed class TutorialVideoRepository : BaseRepository<TutorialVideoVO>
	{
		private readonly HashSet<TutorialVideo> _tutorialVideos = new HashSet<TutorialVideo>();

		[Inject]
		public TutorialVideoRepository(ContentManager contentManager) : base(ContentType.tutorial_video, contentManager)
		{
			InitialContentSync();
		}

		/// <summary>
		/// The first video of that name; null for an unknown name or before the sync completes.
		/// </summary>
		public TutorialVideo GetTutorialVideo(string name)
		{
			return _tutorialVideos.FirstOrDefault(v => v.Name == name);
		}

		protected override void OnAddContentData(IEnumerable<TutorialVideoVO> content)
		{
			_tutorialVideos.Clear();

			foreach (var v in content.Select(vo => new TutorialVideo(vo)))
			{
				_tutorialVideos.Add(v);
			}
		}
	}
}
