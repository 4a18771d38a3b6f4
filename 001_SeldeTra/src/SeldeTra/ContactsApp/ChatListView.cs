/*
 * Builds the chat list rows once, in Awake, from the conversations the injected repository
 * returns, each row made by ChatListItemView.Factory.
 */
using UnityEngine;
using Zenject;

namespace SeldeTra.ContactsApp
{
    /// <summary>
    /// The chat list page: a row for each conversation the repository holds.
    /// </summary>
    public class ChatListView : MonoBehaviour
    {
        [SerializeField] private Transform _content;

        private Common.ConversationRepository _conversationRepository;
        private ChatListItemView.Factory _chatListItemFactory;

        [Inject]
        private void Construct(Common.ConversationRepository conversationRepository, ChatListItemView.Factory chatListItemFactory)
        {
            _conversationRepository = conversationRepository;
            _chatListItemFactory = chatListItemFactory;
        }

        private void Awake()
        {
            foreach (var conversation in _conversationRepository.GetAllConversations())
            {
                // Passing false to SetParent keeps the row's local position, scale and anchors
                // from its prefab instead of its world placement, so it lays out inside the
                // content.
                _chatListItemFactory.Create(conversation).transform.SetParent(_content, false);
            }
        }
    }
}
