/*
 * Switches the login flow between its screens. Every screen goes into one content page group and
 * picks a matching background page. The welcome screen uses the bottom background, and the
 * registration, login, password-reset and lost-username screens use the top background. While the
 * view is enabled it fires the overlay signal with false, and it fires it with true again when
 * disabled.
 */
using CalvaVan.HomeOverlay;
using CalvaVan.UI;
using UnityEngine;
using Zenject;

public class LoginMainView : MonoBehaviour
{
    [Header("Content")]
    [SerializeField]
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

    [Header("Background")]
    [SerializeField]
    private PageGroup _backgroundPageGroup;

    [SerializeField]
    private Page _bottomPage;

    [SerializeField]
    private Page _topPage;
    
    private SetOverlayVisibleSignal.Trigger _setOverlayTrigger;

    [Inject]
    private void Construct(SetOverlayVisibleSignal.Trigger setOverlayTrigger)
    {
        _setOverlayTrigger = setOverlayTrigger;
    }

    private void OnEnable()
    {
        // Fires false while the login view is visible; OnDisable fires true to reverse it.
        _setOverlayTrigger.Fire(false);
    }

    private void OnDisable()
    {
        _setOverlayTrigger.Fire(true);
    }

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


    /// <summary>
    /// The content page and the background page change together, so a screen always has its
    /// matching background.
    /// </summary>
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
