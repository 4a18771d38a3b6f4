using Zenject;

namespace SeldeTra.ContactsApp
{
    /// <summary>
    /// The bubble of a message the character sent, made for the message by its factory.
    /// </summary>
    public class BotChatMessageView : ChatMessageBubbleView
    {
        public class Factory : Factory<Conversation.Message, BotChatMessageView> { }
    }
}
