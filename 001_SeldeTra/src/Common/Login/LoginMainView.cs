/*
 * Switches the login screen between a base welcome page and overlay pages while keeping a second
 * background page group in step. Each public Show method picks a content page and passes it to one
 * of two private helpers. The welcome page is paired with the bottom background and every overlay
 * with the top background. Both helpers set the content group first and then the background group,
 * so each call changes both.
 */
using CalvaVan.UI;
using UnityEngine;

namespace Common.Login
{
    public class LoginMainView : MonoBehaviour
    {
        [SerializeField]
        [Header("Content")]
        private PageGroup _pageGroup;
        [SerializeField]
        private Page _welcomePage;
        [SerializeField]
        private Page _registrationOverlay;
        [SerializeField]
        private Page _loginOverlay;
        [SerializeField]
        private Page _resetPasswordOverlay;
        [SerializeField]
        private Page _lostUsernameOverlay;

        [SerializeField]
        [Header("Background")]
        private PageGroup _backgroundPageGroup;
        [SerializeField]
        private Page _bottomPage;
        [SerializeField]
        private Page _topPage;

        public void ShowWelcomePages()
        {
            ShowBottomPage(_welcomePage);
        }

        public void ShowRegistrationPages()
        {
            ShowTopPage(_registrationOverlay);
        }

        public void ShowLoginPages()
        {
            ShowTopPage(_loginOverlay);
        }

        public void ShowResetPages()
        {
            ShowTopPage(_resetPasswordOverlay);
        }

        public void ShowLostUsernamePages()
        {
            ShowTopPage(_lostUsernameOverlay);
        }

        private void ShowTopPage(Page page)
        {
            _pageGroup.SetCurrentPage(page);

            _backgroundPageGroup.SetCurrentPage(_topPage);
        }

        private void ShowBottomPage(Page page)
        {
            _pageGroup.SetCurrentPage(page);

            _backgroundPageGroup.SetCurrentPage(_bottomPage);
        }
    }
}
