/*
 * Shows a locked contact's image by passing the character's locked-contact image and the target
 * RawImage to the injected download spinner. Construct must have run before SetCharacter, or the
 * downloader field is still null.
 */
using CalvaVan.UI;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Zenject;
using Localization;
using Common.Download;
using Common.Content;

namespace SeldeTra.ContactsApp
{
    public class LockedContactDialogueView : MonoBehaviour
    {
        [SerializeField]
        private RawImage _characterImage;

        private ImageDownloadSpinner _imageDownloader;

        [Inject]
        private void Construct(ImageDownloadSpinner downloadSpinner) 
        {
            _imageDownloader = downloadSpinner;
        }

        public void SetCharacter(Character character) 
        {
            _imageDownloader.DownloadTo(character.LockedContactImage, _characterImage);
        }
    }
}
