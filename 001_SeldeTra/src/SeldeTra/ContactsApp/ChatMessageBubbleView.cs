using UnityEngine;

namespace SeldeTra.ContactsApp
{
    /// <summary>
    /// A chat message bubble; the user's and the character's bubbles are its two kinds.
    /// </summary>
    public class ChatMessageBubbleView : MonoBehaviour
    {
    }
}
