using UnityEngine;

namespace SeldeTra.ContactsApp
{
    /// <summary>
    /// The chat list page; the newest version has no conversation source, so it holds no rows.
    /// </summary>
    public class ChatListView : MonoBehaviour
    {
    }
}
