/*
 * Fills the contact detail page for one character: name, bio, portrait, alignment, quote, polaroid
 * gallery, related contacts, map location and episode list. SetCharacter is the entry point. It
 * resets scroll positions, reports the meeting to the backend, fires the viewed signal, then runs
 * each section setter. SetCharacterInfo has to run first because it stores _character, which every
 * later setter reads. Sections with nothing to show turn off their column. The stored character
 * also backs the chat button.
 */
using Common.Content;
using Common.Download;
using SeldeTra;
using SeldeTra.ContactsApp;
using RSG;
using System.Linq;
using UI;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

public class ContactDetailView : MonoBehaviour
{
    [Header("Info")]
    [SerializeField] private TMPro.TMP_Text _characterName;
    [SerializeField] private TMPro.TMP_Text _characterDescription;
    [SerializeField] private RawImage _characterImage;

    [SerializeField, Header("Alignment")] private TMPro.TMP_Text _characterAlignment;
    [SerializeField] private RawImage _characterAlignmentImage;

    [Header("Location")]
    [SerializeField] private SeldeTra.MapApp.LocationDetailItemView _mapView;

    [Header("Quote")]
    [SerializeField] private GameObject _quoteColumn;
    [SerializeField] private TMPro.TMP_Text _characterQuote;

    [SerializeField, Header("CYOA")] private GameObject _cyoaColumn;
    [SerializeField] private EpisodeDetailListView _episodesList;

    [Header("Gallery")]
    [SerializeField] private GameObject _galleryColumn;
    [SerializeField] private Transform _polaroidsParent;

    [SerializeField, Header("Related Characters")] private RelatedContactsListView _relatedContacts;

    private ContactsMainView _mainView;
    private Character _character;

    private ImageDownloadSpinner _imageDownloader;
    private ContactPolaroidView.Factory _polaroidViewFactory;
    private GalnoRex.BackendService _backendService;

    private CharacterDetailsViewedSignal.Trigger _viewedTrigger;

    [Inject]
    private void Construct(ContactsMainView mainView, ImageDownloadSpinner imageDownloader, ContactPolaroidView.Factory polaroidViewFactory, GalnoRex.BackendService backendService, CharacterDetailsViewedSignal.Trigger viewedTrigger)
    {
        _mainView = mainView;
        _imageDownloader = imageDownloader;
        _polaroidViewFactory = polaroidViewFactory;
        _backendService = backendService;
        _viewedTrigger = viewedTrigger;
    }

    public void ShowChatDetailPage()
    {
        // Opens the chat for the character stored by the last SetCharacter; before any call that
        // field is null.
        _mainView.ShowChatDetails(_character);
    }

    public void SetCharacter(Character character)
    {
        // Every child scroll rect is moved back to the top-left, where normalized y = 1 is the
        // top. Without this, a newly opened character would keep the previous character's scroll
        // position.
        ScrollRect[] allScrollRects = this.GetComponentsInChildren<ScrollRect>();
        foreach (var sr in allScrollRects)
        {
            sr.normalizedPosition = new Vector2(0f, 1f);
        }

        // The meeting is reported and the signal fires on every call, including repeat views of
        // the same character.
        _backendService.CharacterMeet(character.Id);
        _viewedTrigger.Fire(character);

        // This call must stay first because it assigns _character for the setters after it.
        SetCharacterInfo(character);
        SetQoute();
        SetAlignment();
        SetPolaroids();
        _relatedContacts.SetRelatedCharacters(character.RelatedCharacters);
        SetMapLocation();
        SetVideos();


    }

    private void SetCharacterInfo(Character character)
    {
        _character = character;
        _characterName.text = character.Name;
        _characterDescription.text = character.Bio;
        _imageDownloader.DownloadTo(_character.FullImage, _characterImage);
    }

    private void SetAlignment()
    {
        _characterAlignment.text = _character.Alignment;
        _imageDownloader.DownloadTo(_character.AlignmentImage, _characterAlignmentImage);
    }

    private void SetQoute()
    {
        // A null or empty quote hides the whole quote column.
        if (string.IsNullOrEmpty(_character.Quote))
        {
            _quoteColumn.SetActive(false);
            return;
        }

        _quoteColumn.SetActive(true);
        // The quote is wrapped in quote marks with inner spaces; for example, Hi becomes " Hi ".
        _characterQuote.text = string.Format("\" {0} \"", _character.Quote);
    }

    private void SetMapLocation()
    {
        // Only the first related location is shown; with none, FirstOrDefault passes 0, which
        // LocationDetailItemView hides.
        _mapView.SetLocation(_character.RelatedLocations.FirstOrDefault());
    }

    private void SetPolaroids()
    {
        // Old polaroids are destroyed first so that switching characters does not pile up images.
        _polaroidsParent.DestroyAllChildren();

        if(_character.Polaroids.Count > 0)
        {
            _galleryColumn.SetActive(true);

            for (int i = 0; i < _character.Polaroids.Count; i++)
            {
                // The factory takes no arguments; each polaroid is parented without keeping world
                // position and then given its URL.
                var polaroid = _polaroidViewFactory.Create();
                polaroid.transform.SetParent(_polaroidsParent, false);
                polaroid.GetComponent<ContactPolaroidView>().SetImage(_character.Polaroids[i].url);
            }

        } else
        {
            _galleryColumn.SetActive(false);
        }
    }

    private void SetVideos()
    {
        // The column shows only when RelatedVideos has at least one entry, and the list is then
        // built from the whole character.
        if (_character.RelatedVideos.Any()) // Has related videos
        {
            _cyoaColumn.SetActive(true);
            _episodesList.GenerateList(_character);
        }
        else // Hide the video area
        {
            _cyoaColumn.SetActive(false);
        }
    }
}
