/*
 * Switches the contacts and chat pages inside one PageGroup. The "AsTab" variants pass serialized
 * tween settings that override the transition used for tab switches, while the plain variants use
 * the group's default transitions. The detail methods only change the page; they do not use their
 * character or conversation arguments.
 */
using CalvaVan.Common;
using CalvaVan.Common.Commands;
using CalvaVan.SeldeTra.ContactsApp;
using CalvaVan.UI;
using UnityEngine;
using Zenject;

namespace CalvaVan.SeldeTra.ContactsApp
{
    public class ContactsView : MonoBehaviour
    {
        [SerializeField] private PageGroup _pageGroup;

        [SerializeField] private Page _contactListPage;
        [SerializeField] private Page _contactDetailPage;

        [SerializeField] private Page _chatListPage;
        [SerializeField] private Page _chatDetailPage;

        /// <summary>
        /// Each in/out pair is passed to SetCurrentPage after the page, with the incoming settings
        /// first and the outgoing settings second.
        /// </summary>
        [SerializeField, Header("Tween overrides for pages in tabs")] 
        private PageTweenSettings _chatListTweenIn; 

        [SerializeField]
        private PageTweenSettings _chatListTweenOut; 

        [SerializeField]
        private PageTweenSettings _contactListTweenIn; 

        [SerializeField]
        private PageTweenSettings _contactListTweenOut;

        public void ShowContactList()
        {
            _pageGroup.SetCurrentPage(_contactListPage);
        }

        public void ShowChatList()
        {
            _pageGroup.SetCurrentPage(_chatListPage);
        }

        public void ShowChatListAsTab()
        {
            // This uses the chat-list overrides, so a tab switch can animate differently from
            // ShowChatList.
            _pageGroup.SetCurrentPage(_chatListPage, _chatListTweenIn, _chatListTweenOut);
        }

        public void ShowContactListAsTab()
        {
            _pageGroup.SetCurrentPage(_contactListPage, _contactListTweenIn, _contactListTweenOut);
        }

        public void ShowContactDetails(Character character)
        {
            _pageGroup.SetCurrentPage(_contactDetailPage);
        }

        public void ShowChatDetails(Conversation chat)
        {
            _pageGroup.SetCurrentPage(_chatDetailPage);
        }
    }
}
