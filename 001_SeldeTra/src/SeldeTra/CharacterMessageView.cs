using Common.Content;
using Common.Download;
using Common.Repositories;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace SeldeTra
{
    /// <summary>
    /// The character message scene's view: shows the character message controller's dialogues one
    /// at a time, the character and the text; its button moves on to the next.
    /// </summary>
    public class CharacterMessageView : MonoBehaviour
    {
        [SerializeField] private RawImage _characterImage;
        [SerializeField] private TMP_Text _characterName;
        [SerializeField] private TMP_Text _text;
        [SerializeField] private Button _nextButton;

        private CharacterMessageController _characterMessageController;
        private CharacterRepository _characterRepository;
        private ImageDownloadSpinner _imageDownloader;

        [Inject]
        private void Construct(CharacterMessageController characterMessageController,
            CharacterRepository characterRepository, ImageDownloadSpinner imageDownloader)
        {
            _characterMessageController = characterMessageController;
            _characterRepository = characterRepository;
            _imageDownloader = imageDownloader;
        }

        void OnEnable()
        {
            _nextButton.onClick.AddListener(ShowNextDialogue);
            _characterMessageController.OnDialogue += ShowDialogue;

            // Subscribed first, so the first dialogue is not missed.
            _characterMessageController.StartShowingDialogues();
        }

        void OnDisable()
        {
            _nextButton.onClick.RemoveListener(ShowNextDialogue);
            _characterMessageController.OnDialogue -= ShowDialogue;
        }

        public void ShowNextDialogue()
        {
            _characterMessageController.TriggerNextDialogue();
        }

        private void ShowDialogue(Dialogue dialogue)
        {
            // A character the content does not hold yet shows the text alone.
            var character = _characterRepository.GetCharacterById(dialogue.CharacterId);
            _characterName.text = character != null ? character.Name : string.Empty;
            if (character != null)
            {
                _imageDownloader.DownloadTo(character.ContactImage, _characterImage);
            }
            _text.text = dialogue.Text;
        }
    }
}
