/*
 * Routes navigation in the contacts app between the contact list, contact details, chat list and
 * chat details. It uses one main PageGroup for those pages and an overlay group for the
 * locked-content warning. When the app opens with contact launch arguments, it jumps straight to
 * that character's details. Asking for a locked character's details leaves the current page in
 * place and shows the locked view with the character's hint. Chat details can start from a
 * character, which the repository resolves to its conversation, or from a conversation directly.
 */
using CalvaVan.Common;
using CalvaVan.Common.User;
using CalvaVan.SeldeTra.ContactsApp;
using CalvaVan.UI;
using UnityEngine;
using Zenject;

namespace CalvaVan.SeldeTra.ContactsApp
{
    public class ContactsMainView : MonoBehaviour
    {
        [SerializeField] private PageGroup _pageGroup;
        [SerializeField] private PageGroup _overlayPageGroup;

        [SerializeField, Space(20)] private Page _contactListPage;
        [SerializeField] private Page _contactDetailPage;

        [SerializeField] private Page _chatListPage;
        [SerializeField] private Page _chatDetailPage;

        [SerializeField] private LockedContentView _lockedContentView;

        [Space(20)]
        [SerializeField] ContactDetailView _contactDetailView;
        [SerializeField] ChatListView _chatListView;
        [SerializeField] ChatDetailView _chatDetailView;

        [SerializeField, Header("Sound")] private SoundGroup _swishSounds;

        private SoundManager _soundManager;
        private ConversationRepository _conversationRepository;
        private CharacterRepository _characterRepository;
        private PlayerController _playerController;

        [Inject]
        public void Construct(ConversationRepository conversationRepository, CharacterRepository characterRepository, PlayerController playerController, SoundManager soundManager)
        {
            _conversationRepository = conversationRepository;
            _characterRepository = characterRepository;
            _playerController = playerController;
            _soundManager = soundManager;
        }

        public void OnLoadedAppWithArgs(QuavaVioLaunchArgs appLaunchArgs)
        {
            // Launch arguments of any other type are ignored; only ContactAppLaunchArgs carries a
            // character id.
            if (appLaunchArgs is ContactAppLaunchArgs)
            {
                Character launchCharacter = _characterRepository.GetCharacterById((appLaunchArgs as ContactAppLaunchArgs).LaunchCharacterId);
                // An id with no matching character only logs a warning, and the current page stays
                // as it is.
                if (launchCharacter != null)
                {
                    ShowContactDetails(launchCharacter);
                }
                else
                {
                    Debug.LogWarning("OnLoadedAppWithArgs:: No character found");
                }
            }
        }

        public void ShowContactList()
        {
            // The swish plays only when the page actually changes, so tapping the list while it is
            // already shown is silent; the page is set in both cases.
            if(_pageGroup.CurrentPage != _contactListPage)
            {
                _soundManager.PlaySfx(_swishSounds.GetClip());
            }
            _pageGroup.SetCurrentPage(_contactListPage);
        }

        public void ShowChatList()
        {
            _pageGroup.SetCurrentPage(_chatListPage);
        }

        public void ShowContactDetails(Character character)
        {
            // The unlock check decides between switching to the detail page and showing the locked
            // overlay.
            var isUnlocked = _playerController.IsItemUnlocked(character);

            if (isUnlocked)
            {
                // The page is switched before the detail view is filled; SetCharacter also resets
                // scroll positions and reports the meeting to the backend.
                _pageGroup.SetCurrentPage(_contactDetailPage);
                _contactDetailView.SetCharacter(character);
                _soundManager.PlaySfx(_swishSounds.GetClip());
            }
            else
            {
                // For a locked character the page does not change; only the warning with the hint
                // text appears.
                _lockedContentView.ShowLockedView(character.Hint);
            }
        }

        public void ShowChatDetails(Character character)
        {
            // The character is resolved to its conversation, then handled by the overload that
            // takes a conversation.
            Conversation conv = _conversationRepository.GetConversationForCharacter(character);
            ShowChatDetails(conv);
        }

        public void ShowChatDetails(Conversation conversation)
        {
            _pageGroup.SetCurrentPage(_chatDetailPage);
            _chatDetailView.SetConversation(conversation);
        }

        public void CloseLockedWarning()
        {
            // Hiding every page in the overlay group dismisses the locked warning.
            _overlayPageGroup.HideAll();
        }

        public void OpenHint()
        {
            Debug.Log("It should now go to the hint");

            // Closes the overlay in the same way as CloseLockedWarning.
            _overlayPageGroup.HideAll();
        }
    }
}
