using System;
using System.Collections.Generic;
using Common.Content;
using CalvaVan.Utils;
using RSG;
using UnityEngine;
using Zenject;

namespace SeldeTra.Tutorial.Sequences
{
	public partial class ContactsTutorialSequence : BaseTutorialSequence
	{
		/// <summary>
		/// Raised when a character's details are viewed; the second step listens to it.
		/// </summary>
		private readonly CharacterDetailsViewedSignal _characterDetailsViewedSignal;

		[Inject]
		public ContactsTutorialSequence(CharacterDetailsViewedSignal characterDetailsViewedSignal, AllSeldeTra allSeldeTra)
		{
			_characterDetailsViewedSignal = characterDetailsViewedSignal;

			// The first step waits for the contacts app to open and shows "contacts_1". The second
			// waits for any character's details to be viewed and shows "contacts_character",
			// whatever the character.
			_sequenceSteps = new List<Func<IPromise>>
			{
				() => WaitForAppLaunched(allSeldeTra.ContactsApp)
					.Then(() => ShowDialogue("contacts_1")),

				() => WaitForCharacterDetailsViewed()
					.Then(c => ShowDialogue("contacts_character"))
			};
		}

		/// <summary>
		/// Resolves with the first character whose details are viewed after the step starts, and
		/// unsubscribes once the promise settles or is cancelled.
		/// </summary>
		private IPromise<Character> WaitForCharacterDetailsViewed()
		{
			var p = GetStepPromise<Character>();
			Action<Character> act = character => p.Resolve(character);
			_characterDetailsViewedSignal.Event += act;
			p.Finally(() => _characterDetailsViewedSignal.Event -= act);
			return p;
		}

		public class Factory : Factory<ContactsTutorialSequence> { }
	}
}
