using TMPro;
using UnityEngine;
using Zenject;

namespace SeldeTra.ContactsApp
{
    /// <summary>
    /// A chat message bubble, made for its message by a factory; the user's and the character's bubbles are its two kinds.
    /// </summary>
    public class ChatMessageBubbleView : MonoBehaviour
    {
        [SerializeField] private TMP_Text _text;

        [Inject]
        public void Construct(Conversation.Message message)
        {
            _text.text = message.Text;
        }
    }
}
