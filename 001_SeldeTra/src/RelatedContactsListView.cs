/*
 * Builds the related-contacts row for a character. It clears old entries, then creates a view for
 * each related id that resolves to a valid character not hidden from the contact list. Each view's
 * click opens that character's details. The whole row is hidden when no id qualifies.
 */
using SeldeTra.History;
using CalvaVan.Common;
using System.Collections.Generic;
using System.Linq;
using UI;
using UnityEngine;
using Zenject;

public class RelatedContactsListView : MonoBehaviour
{
    [SerializeField] private RectTransform _content;

    private ContactRelatedView.Factory _relatedViewFactory;
    private CharacterRepository _characterRepository;
    private ShowCharacterDetailsCommand _showCharacterDetailsCommand;

    [Inject]
    private void Construct(ContactRelatedView.Factory relatedViewFactory, CharacterRepository characterRepository, ShowCharacterDetailsCommand showCharacterDetailsCommand)
    {
        _relatedViewFactory = relatedViewFactory;
        _characterRepository = characterRepository;
        _showCharacterDetailsCommand = showCharacterDetailsCommand;
    }

    public void SetRelatedCharacters(IEnumerable<uint> characters)
    {
        // Old entries are destroyed so that a new character does not inherit the previous row.
        _content.DestroyAllChildren();

        var hasChars = false;

        if(characters.Any())
        {
            foreach(var c in characters)
            {
                Character contact = _characterRepository.GetCharacterById(c);
                // Ids with no matching character are skipped silently.
                if(contact != null)
                {
                    if (contact.HideInContactList || !contact.IsValid)
                        continue;

                    hasChars = true;

                    var rel = _relatedViewFactory.Create(contact);
                    // contact is declared inside the loop, so each listener captures its own
                    // character.
                    rel.OnClick.AddListener(() => { _showCharacterDetailsCommand.Execute(contact); });
                    rel.transform.SetParent(_content, false);
                }
            }
        }

        // For example, with ids [3, 7], where 3 is hidden and 7 is unknown, hasChars stays false
        // and the row is deactivated.
        gameObject.SetActive(hasChars);
    }
}
