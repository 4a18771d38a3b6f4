/*
 * Supplies the contact list scroller with data. Awake loads all valid characters once through the
 * injected repository, drops those hidden from the contact list, sorts them, and reloads the
 * scroller. The delegate methods report the count and a fixed cell height, and they hand out cell
 * views keyed by character, built through the factory.
 */
using EnhancedUI.EnhancedScroller;
using Common.Content;
using Common.Repositories;
using SeldeTra.ContactsApp;
using CalvaVan.UI;
using System.Linq;
using UnityEngine;
using Zenject;

public class ContactListView : MonoBehaviour, IEnhancedScrollerDelegate
{
    private const float CellHeight = 300f;

    [SerializeField]
    private EnhancedScroller _enhancedScroller = null;

    private CharacterRepository _characterRepository;

    private ContactListItemView.Factory _contactListItemViewFactory;

    private Character[] _characterCollection;
    
    [Inject]
    void Construct(CharacterRepository characterRepository, ContactListItemView.Factory contactListItemViewFactory)
    {
        _contactListItemViewFactory = contactListItemViewFactory;
        _characterRepository = characterRepository;
    }

    void Awake()
    {
        // Characters with higher Featured values come first, and ties are ordered by name; for
        // example, a featured Zoe comes before an unfeatured Adam. The array is built once, so
        // later content changes do not re-sort or add entries.
        _characterCollection = _characterRepository.GetAllValidCharacters().Where(c => !c.HideInContactList).OrderByDescending(c => c.Featured).ThenBy(c => c.Name).ToArray();
        // The delegate must be set before ReloadData, because the reload queries it for counts and
        // cells.
        _enhancedScroller.Delegate = this;
        _enhancedScroller.ReloadData();
    }

    #region EnhancedScroller IEnhancedScrollerDelegate Implementation

    public int GetNumberOfCells(EnhancedScroller scroller)
    {
        return _characterCollection.Length;
    }

    public float GetCellViewSize(EnhancedScroller scroller, int dataIndex)
    {
        // Every cell is 300 units high, regardless of its content.
        return CellHeight;
    }

    public EnhancedScrollerCellView GetCellView(EnhancedScroller scroller, int dataIndex, int cellIndex)
    {
        Character character = _characterCollection.ElementAtCycled(dataIndex);

        // The character is the key, and the factory delegate creates a new cell injected with that
        // character.
        return scroller.GetRecycledOrNew(
            character,
            () => _contactListItemViewFactory.Create(character)
        );
    }
    #endregion
}
