/*
 * Drives the contacts screen by switching one page group among the contact list, contact detail,
 * chat list and chat detail pages, with a second overlay group that can be cleared separately.
 * Dependencies arrive through Zenject's Construct, which must run before any Show method because
 * each one reads the injected repositories, player controller or sound manager. A launch with
 * contact arguments looks the character up by id and takes the same detail path as a tap. A detail
 * request for a locked character never changes the page; it shows the character's hint instead.
 */
using CalvaVan.UI;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace SeldeTra.ContactsApp
{
    public class ContactsMainView : MonoBehaviour
    {
        [SerializeField]
        private PageGroup _pageGroup;

        [SerializeField]
        private PageGroup _overlayPageGroup;

        [SerializeField, Space(20)]
        private Page _contactListPage;

        [SerializeField]
        private Page _contactDetailPage;

        [SerializeField]
        private Page _chatListPage;

        [SerializeField]
        private Page _chatDetailPage;

        [SerializeField]
        private Common.LockedContentView _lockedContentView;

        [SerializeField, Space(20)]
        private ContactDetailView _contactDetailView;

        [SerializeField]
        private ChatListView _chatListView;

        [SerializeField]
        private ChatDetailView _chatDetailView;

        [SerializeField, Header("Sound")]
        private SoundGroup _swishSounds;

        private SoundManager _soundManager;
        private Common.ConversationRepository _conversationRepository;
        private Common.Repositories.CharacterRepository _characterRepository;
        private Common.User.PlayerController _playerController;

        [Inject]
        public void Construct(Common.ConversationRepository conversationRepository,
                              Common.Repositories.CharacterRepository characterRepository,
                              Common.User.PlayerController playerController,
                              SoundManager soundManager)
        {
            _conversationRepository = conversationRepository;
            _characterRepository = characterRepository;
            _playerController = playerController;
            _soundManager = soundManager;
        }

        public void OnLoadedAppWithArgs(QuavaVioLaunchArgs appLaunchArgs)
        {
            // Any other launch-argument type is ignored and leaves the current page as it is; an
            // id with no matching character only logs a warning.
            if (appLaunchArgs is ContactAppLaunchArgs)
            {
                var targetCharacter = _characterRepository.GetCharacterById((appLaunchArgs as ContactAppLaunchArgs).LaunchCharacterId);

                if (targetCharacter != null)
                {
                    ShowContactDetails(targetCharacter);
                }
                else
                {
                    Debug.LogWarning("OnLoadedAppWithArgs:: No character found");
                }
            }
        }

        public void ShowContactList()
        {
            // The swish plays only on an actual page change, so tapping the contact list while it
            // is already open makes no sound.
            if (_pageGroup.CurrentPage != _contactListPage)
            {
                _soundManager.PlaySfx(_swishSounds.GetClip());
            }

            _pageGroup.SetCurrentPage(_contactListPage);
        }

        public void ShowChatList()
        {
            _pageGroup.SetCurrentPage(_chatListPage);
        }

        public void ShowContactDetails(Common.Content.Character character)
        {
            // The unlocked state picks the branch: an unlocked character switches to the detail
            // page, fills it and plays the swish, while a locked one keeps the current page.
            var isUnlocked = _playerController.IsItemUnlocked(character);

            if (isUnlocked)
            {
                _pageGroup.SetCurrentPage(_contactDetailPage);
                _contactDetailView.SetCharacter(character);
                _soundManager.PlaySfx(_swishSounds.GetClip());
            }
            else
            {
                _lockedContentView.ShowLockedView(character.Hint);
            }
        }

        public void ShowChatDetails(Common.Content.Character character)
        {
            // Resolves the character's conversation from the repository and hands it to the
            // overload, so both paths end on the chat detail page.
            ShowChatDetails(_conversationRepository.GetConversationForCharacter(character));
        }

        public void ShowChatDetails(Conversation conversation)
        {
            _pageGroup.SetCurrentPage(_chatDetailPage);
            _chatDetailView.SetConversation(conversation);
        }

        public void CloseLockedWarning()
        {
            // Hides every page of the overlay group; the main page group keeps its current page.
            _overlayPageGroup.HideAll();
        }

        public void OpenHint()
        {
            Debug.Log("It should now go to the hint");
            _overlayPageGroup.HideAll();
        }
    }
}
