/*
 * Rebuilds a list of related-contact buttons from character ids. Each view is created through the
 * injected factory, and its click runs the show-details command.
 */
using SeldeTra.History;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Zenject;

namespace SeldeTra.ContactsApp
{
    public class RelatedContactsListView : MonoBehaviour
    {
        [SerializeField]
        private RectTransform _content;

        private ContactRelatedView.Factory _relatedViewFactory;
        private Common.Repositories.CharacterRepository _characterRepository;
        private ShowCharacterDetailsCommand _showCharacterDetailsCommand;

        [Inject]
        private void Construct(ContactRelatedView.Factory relatedViewFactory, 
            Common.Repositories.CharacterRepository characterRepository, ShowCharacterDetailsCommand showCharacterDetailsCommand)
        {
            _relatedViewFactory = relatedViewFactory;
            _characterRepository = characterRepository;
            _showCharacterDetailsCommand = showCharacterDetailsCommand;
        }

        public void SetRelatedCharacters(IEnumerable<uint> characters)
        {
            // Old views are destroyed first, so each call replaces the list instead of adding to
            // it.
            _content.DestroyAllChildren();

            var increased = false;
            if (characters.Any())
            {
                foreach (var character in characters)
                {
                    var contact = _characterRepository.GetCharacterById(character);
                    // Ids that resolve to nothing, to a character hidden from the contact list or
                    // to an invalid one are skipped silently; duplicate ids produce duplicate
                    // views.
                    if (contact != null && !contact.HideInContactList && contact.IsValid)
                    {
                        increased = true;
                        var view = _relatedViewFactory.Create(contact);
                        // The lambda captures the contact declared inside this iteration, so each
                        // button opens its own character.
                        view.OnClick.AddListener(() => _showCharacterDetailsCommand.Execute(contact));
                        view.transform.SetParent(_content, false);
                    }
                }
            }
            // The whole list hides when no view was added, for example when the sequence was empty
            // or every id was filtered out.
            gameObject.SetActive(increased);
        }
    }
}
