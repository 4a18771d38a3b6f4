using System.Linq;
using TMPro;
using UnityEngine;

namespace SeldeTra.ContactsApp
{
    public class ChatDetailView : MonoBehaviour
    {
        [SerializeField] private TMP_Text _recipientName;
        [SerializeField] private TMP_Text _messages;

        public void SetConversation(Conversation conversation)
        {
            _recipientName.text = conversation.Recipient.Name;
            _messages.text = string.Join("\n", conversation.Messages.Select(m => m.Text));
        }
    }
}
