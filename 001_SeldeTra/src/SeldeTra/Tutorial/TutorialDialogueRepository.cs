/*
 * Holds tutorial dialogue content synced from the content manager under the game_event content
 * type, and looks up dialogues by tag.
 */
using System.Collections.Generic;
using System.Linq;
using GalnoRex.Content;
using Common.Content;
using Common.Repositories;
using Zenject;

namespace SeldeTra.Tutorial
{
	public sealed class TutorialDialogueRepository : BaseRepository<TutorialDialogueVO>
	{
		private readonly HashSet<TutorialDialogue> _tutorialDialogues = new HashSet<TutorialDialogue>();
		
		[Inject]
		public TutorialDialogueRepository(ContentManager contentManager) : base(ContentType.game_event, contentManager)
		{
			InitialContentSync();
		}

		public IEnumerable<Dialogue> GetDialogueForTag(string tag)
		{
			// Tags match exactly. An unknown tag gives an empty sequence, and a duplicated tag
			// returns whichever entry the set yields first.
			var d = _tutorialDialogues.FirstOrDefault(t => t.Tag == tag);
			return d != null ? d.Dialogues.Select(vo => new Dialogue(vo, tag)) : Enumerable.Empty<Dialogue>();
		}
		
		protected override void OnAddContentData(IEnumerable<TutorialDialogueVO> content)
		{
			// Clearing first makes each content update replace all earlier entries.
			_tutorialDialogues.Clear();

			foreach (var t in content.Select(vo => new TutorialDialogue(vo)))
			{
				_tutorialDialogues.Add(t);
			}
		}
	}
}
