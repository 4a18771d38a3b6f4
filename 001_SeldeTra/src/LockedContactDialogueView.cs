/*
 * Shows a character's locked contact image in a dialogue; SetCharacter loads only that image.
 */
using CalvaVan.Common;
using CalvaVan.Utils;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

public class LockedContactDialogueView : MonoBehaviour
{
    [SerializeField] private RawImage _characterImage;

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
