/*
 * Tutorial for the contacts app: launching the app shows contacts_1, and then viewing any
 * character's details shows contacts_character.
 */
using System.Collections.Generic;
using CalvaVan.Common;
using CalvaVan.Common.Signals;
using CalvaVan.SeldeTra;
using RSG;
using Zenject;

namespace SeldeTra.Tutorial
{
    public partial class ContactsTutorialSequence : BaseTutorialSequence
    {
        public class Factory : Factory<ContactsTutorialSequence> { }

        private readonly CharacterDetailsViewedSignal _characterDetailsViewedSignal;

        [Inject]
        public ContactsTutorialSequence(
            CharacterDetailsViewedSignal characterDetailsViewedSignal,
            AllSeldeTra allSeldeTra)
        {
            _characterDetailsViewedSignal = characterDetailsViewedSignal;

            // The second step ignores the character it receives, so viewing any character
            // completes it; both steps build their promises only when invoked.
            _sequenceSteps = new List<System.Func<IPromise>>
            {
                () => WaitForAppLaunched(allSeldeTra.ContactsApp)
                .Then(() => ShowDialogue("contacts_1")),

                () => WaitForCharacterDetailsViewed()
                .Then(c => ShowDialogue("contacts_character"))
            };
        }
    }
}
