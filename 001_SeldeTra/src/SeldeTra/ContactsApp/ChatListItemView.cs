using UnityEngine;
using Zenject;

namespace SeldeTra.ContactsApp
{
    /// <summary>
    /// One row of the chat list, made for a conversation by its factory.
    /// </summary>
    public class ChatListItemView : MonoBehaviour
    {
        public class Factory : Factory<Conversation, ChatListItemView> { }
    }
}
