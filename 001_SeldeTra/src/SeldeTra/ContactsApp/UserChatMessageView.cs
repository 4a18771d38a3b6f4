using Zenject;

namespace SeldeTra.ContactsApp
{
    /// <summary>
    /// The bubble of a message the user sent, made for the message by its factory.
    /// </summary>
    public class UserChatMessageView : ChatMessageBubbleView
    {
        public class Factory : Factory<Conversation.Message, UserChatMessageView> { }
    }
}
