/*
 * Read-only wrapper over a TutorialDialogueVO whose Tag and Dialogues read straight through to the
 * wrapped record.
 */
using System.Collections.Generic;
using GalnoRex.Content;

namespace SeldeTra.Tutorial
{
	public class TutorialDialogue
	{
		private readonly TutorialDialogueVO _vo;

		public TutorialDialogue(TutorialDialogueVO vo)
		{
			_vo = vo;
		}

		public string Tag
		{
			get { return _vo.tag; }
		}

		public List<DialogueVO> Dialogues
		{
			get { return _vo.dialogues; }
		}
	}
}
