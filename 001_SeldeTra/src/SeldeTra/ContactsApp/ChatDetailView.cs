/*
 * Shows one conversation: the recipient's name and one bubble per message, in the conversation's
 * message order. SetConversation needs Construct to have run first, since it builds the bubbles
 * with the two factories Zenject injects there.
 */
using TMPro;
using UnityEngine;
using Zenject;

namespace SeldeTra.ContactsApp
{
    public class ChatDetailView : MonoBehaviour
    {
        [SerializeField] private TMP_Text _recipientName;
        [SerializeField] private Transform _messages;

        private UserChatMessageView.Factory _userMessageFactory;
        private BotChatMessageView.Factory _botMessageFactory;

        [Inject]
        private void Construct(UserChatMessageView.Factory userMessageFactory, BotChatMessageView.Factory botMessageFactory)
        {
            _userMessageFactory = userMessageFactory;
            _botMessageFactory = botMessageFactory;
        }

        /// <summary>
        /// A received message is the character's bubble, any other the user's.
        /// </summary>
        public void SetConversation(Conversation conversation)
        {
            _recipientName.text = conversation.Recipient.Name;
            // This runs before the loop so that showing another conversation does not add its
            // bubbles after the previous conversation's.
            _messages.DestroyAllChildren();
            foreach (var message in conversation.Messages)
            {
                // The cast gives both branches of the conditional one common type,
                // ChatMessageBubbleView.
                var bubble = message.IsRecievedMessage ? (ChatMessageBubbleView)_botMessageFactory.Create(message) : _userMessageFactory.Create(message);
                bubble.transform.SetParent(_messages, false);
            }
        }
    }
}
