/*
 * Displays one character as a cell in the contact list, in a locked or unlocked form that depends
 * on the player's progress. Zenject's factory injects the character and services through
 * Construct, which renders the cell at once. Start subscribes to the content-updated signal and
 * OnDestroy unsubscribes, so an update carrying this character's id re-renders the cell while it
 * exists. A tap is forwarded to the show-details command with the stored character.
 */
using EnhancedUI.EnhancedScroller;
using Common.Content;
using Common.Download;
using Common.User;
using CalvaVan.UI;
using SeldeTra.History;
using TMPro;
using UI;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace SeldeTra.ContactsApp
{
    public class ContactListItemView : EnhancedScrollerCellView
    {
        /// <summary>
        /// The Character type argument is the runtime value that Create takes, and Zenject passes
        /// it into Construct's character parameter.
        /// </summary>
        public class Factory : Factory<Character, ContactListItemView> { }

        [SerializeField] RawImage _characterImage;
        [SerializeField] TMP_Text _characterName;
        [SerializeField] TMP_Text _characterDescription;

        private Character _character;

        private ContentUpdatedSignal _contentUpdatedSignal;
        private PlayerController _playerController;
        private ImageDownloadSpinner _imageDownloader;
        private ShowCharacterDetailsCommand _showCharacterDetailsCommand;

        [Inject]
        public void Construct(Character character, PlayerController playerController, ImageDownloadSpinner imageDownloader, ContentUpdatedSignal contentUpdatedSignal, ShowCharacterDetailsCommand showCharacterDetailsCommand)
        {
            _contentUpdatedSignal = contentUpdatedSignal;
            _playerController = playerController;
            _imageDownloader = imageDownloader;
            _character = character;
            _showCharacterDetailsCommand = showCharacterDetailsCommand;

            // The image is disabled before UpdateState hands it to the downloader.
            _characterImage.enabled = false;
            UpdateState();
        }

        private void Start()
        {
            // Subscribing here and removing the handler in OnDestroy ties the subscription to this
            // object's lifetime; without the removal the signal would keep calling a destroyed
            // view.
            _contentUpdatedSignal.Event += HandleContentUpdate;
        }

        private void OnDestroy()
        {
            _contentUpdatedSignal.Event -= HandleContentUpdate;
        }

        public void ShowDetailPage()
        {
            _showCharacterDetailsCommand.Execute(_character);
        }

        private void HandleContentUpdate(uint id)
        {
            // Updates for other ids are ignored, so only the cell showing the changed character
            // redraws.
            if (id == _character.Id)
            {
                UpdateState();
            }
        }

        private void UpdateState()
        {
            if (_character == null)
            {
                return;
            }

            var isUnlocked = _playerController.IsItemUnlocked(_character);

            // The object is renamed to the real name even when the character is locked; only the
            // visible text hides it.
            gameObject.name = _character.Name;
            // A locked character shows placeholder text, an empty bio and the locked image in
            // place of the contact image.
            _characterName.text = isUnlocked ? _character.Name : "You haven't unlocked this content yet";
            _characterDescription.text = isUnlocked ? _character.ShortBio : string.Empty;

            _imageDownloader.DownloadTo(isUnlocked ? _character.ContactImage : _character.LockedContactImage, _characterImage);
        }
    }
}
