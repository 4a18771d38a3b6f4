using TMPro;
using UnityEngine;
using Zenject;

namespace SeldeTra.ContactsApp
{
    /// <summary>
    /// One row of the chat list, made for a conversation by its factory: its recipient and last message.
    /// </summary>
    public class ChatListItemView : MonoBehaviour
    {
        public class Factory : Factory<Conversation, ChatListItemView> { }

        [SerializeField] private TMP_Text _recipientName;
        [SerializeField] private TMP_Text _lastMessage;

        private Conversation _conversation;
        private ContactsMainView _mainView;

        [Inject]
        public void Construct(Conversation conversation, ContactsMainView mainView)
        {
            _conversation = conversation;
            _mainView = mainView;
            _recipientName.text = conversation.Recipient.Name;
            _lastMessage.text = conversation.GetLastMessage();
        }

        public void ShowChatDetailPage()
        {
            _mainView.ShowChatDetails(_conversation);
        }
    }
}
