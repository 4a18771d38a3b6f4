/*
 * Switches pages in one page group, with no sound, lock check or data binding. The plain Show
 * methods use the group's default transitions. The AsTab variants pass serialized in and out tween
 * settings, so moving between the two list tabs can animate differently from opening a detail
 * page. The detail methods take a character or a conversation but only change the page.
 */
using CalvaVan.UI;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace SeldeTra.ContactsApp
{
    public class ContactsView : MonoBehaviour
    {
        [SerializeField]
        private PageGroup _pageGroup;

        [SerializeField]
        private Page _contactListPage;

        [SerializeField]
        private Page _contactDetailPage;

        [SerializeField]
        private Page _chatListPage;

        [SerializeField]
        private Page _chatDetailPage;

        /// <summary>
        /// Overrides used only by the AsTab methods: one in setting and one out setting for each
        /// list page.
        /// </summary>
        [Header("Tween overrides for pages in tabs"), SerializeField]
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
            _pageGroup.SetCurrentPage(_chatListPage, _chatListTweenIn, _chatListTweenOut);
        }

        public void ShowContactListAsTab()
        {
            _pageGroup.SetCurrentPage(_contactListPage, _contactListTweenIn, _contactListTweenOut);
        }

        public void ShowContactDetails(Common.Content.Character character)
        {
            _pageGroup.SetCurrentPage(_contactDetailPage);
        }

        public void ShowChatDetails(Conversation chat)
        {
            _pageGroup.SetCurrentPage(_chatDetailPage);
        }
    }
}
