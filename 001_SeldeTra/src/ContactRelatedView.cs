/*
 * Shows a thumbnail for one related character, created through its factory, and fills it at once
 * in Construct. The character counts as unlocked only when the player has unlocked it and the
 * tutorial job is complete; otherwise the thumbnail shows no name and the locked image. OnClick
 * exposes the button's event so a parent list can attach actions.
 */
using Common.Content;
using RSG;
using TMPro;
using UI;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Zenject;

public class ContactRelatedView : MonoBehaviour
{
    public class Factory : Factory<Character, ContactRelatedView> { }

    public UnityEvent OnClick => _button.onClick;

    [SerializeField] TMP_Text _text;
    [SerializeField] RawImage _image;
    [SerializeField] Button _button;

    private Character _character;
    private Common.Download.ImageDownloadSpinner _imageDownloader;

    [Inject]
    private void Construct([InjectOptional] Character character, Common.Download.ImageDownloadSpinner imageDownloader, Common.User.PlayerController playerController, SeldeTra.Tutorial.TutorialController tutorialController)
    {
        // The character is optional; with none injected, the view is left unfilled.
        if (character == null)
            return;

        _character = character;

        // Both conditions must hold, so an unlocked character still appears locked until the
        // tutorial job is done.
        var isUnlocked = playerController.IsItemUnlocked(character) && tutorialController.HasCompletedTutorialJob;

        _text.SetText(isUnlocked ? _character.Name : string.Empty);
        imageDownloader.DownloadTo(
            isUnlocked ? _character.ContactImage : _character.LockedContactImage,
            _image
            );
    }
}
