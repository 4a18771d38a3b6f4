/*
 * A rating prompt with three pages in one page group: an opinion page that leads to a rate page or
 * a problem page. A Zenject factory creates it under a given parent, where Construct plays the
 * intro tween and wires every button. Rating opens the platform's store page and records a
 * PlayerPrefs flag that RateButton reads; closing plays the outro tween and destroys the window.
 */
using UnityEngine;
using Zenject;
using UnityEngine.UI;
using CalvaVan.UI;
using DG.Tweening;

public class ModalRateWindow : MonoBehaviour
{
    [SerializeField]
    PageTweenSettings _pageTweenIn;
    [SerializeField]
    PageTweenSettings _pageTweenOut;
    [SerializeField]
    PageGroup _pageGroup;

    [Header("Pages")]
    [SerializeField]
    Page _opinionPage;
    [SerializeField]
    Page _ratePage;
    [SerializeField]
    Page _problemPage;

    [Header("References")]
    [SerializeField]
    Button _closeButton;
    [SerializeField]
    Button _backButton;
    [SerializeField, Space]
    Button _toRatePageButton;
    [SerializeField]
    Button _toProblemPageButton;
    [SerializeField, Space]
    Button _rateButton;
    [SerializeField]
    Button _declineRateButton;
    [SerializeField, Space]
    Button _contactButton;
    [SerializeField]
    Button _faqButton;

    [Header("Market Info")]
    [SerializeField]
    string _androidUrl = "YOUR_ANDROID_PACKAGE_ID";
    [SerializeField]
    string _iosMarketId = "YOUR_IOS_APP_ID";

    [Inject]
    void Construct(Transform parent)
    {
        _pageTweenIn.GetTween(transform as RectTransform).SetId(this).Play();
        // worldPositionStays false keeps the prefab's local position, rotation and scale under the
        // new parent; SetAsLastSibling then draws it above its siblings.
        transform.SetParent(parent, false);
        transform.SetAsLastSibling();

        _closeButton.onClick.AddListener(HideWindow);
        _backButton.onClick.AddListener(ToMainPage);

        _toRatePageButton.onClick.AddListener(ToRatePage);
        _toProblemPageButton.onClick.AddListener(ToProblemPage);

        _rateButton.onClick.AddListener(RateApp);
        _declineRateButton.onClick.AddListener(HideWindow);

        _contactButton.onClick.AddListener(HideWindow);
        _faqButton.onClick.AddListener(HideWindow);
    }

    void RateApp()
    {
        if (Application.platform == RuntimePlatform.IPhonePlayer)
            Application.OpenURL("itms-apps://itunes.apple.com/app/id" + _iosMarketId);
        else
            Application.OpenURL("market://details?id=" + _androidUrl);
        // Set before hiding; RateButton hides itself on its next Start when this key is nonzero.
        PlayerPrefs.SetInt("calvavan.hasrated", 1);
        HideWindow();
    }

    void ToMainPage()
    {
        _pageGroup.SetCurrentPage(_opinionPage);
    }

    void ToRatePage()
    {
        _pageGroup.SetCurrentPage(_ratePage);
    }

    void ToProblemPage()
    {
        _pageGroup.SetCurrentPage(_problemPage);
    }

    void HideWindow()
    {
        _pageTweenOut.GetTween(transform as RectTransform)
            .SetId(this)
            .Play()
            .OnComplete(() =>
            {
                Destroy(gameObject);
            });
    }

    /// <summary>
    /// Create(parent) passes the Transform into Construct.
    /// </summary>
    public class Factory : Factory<Transform, ModalRateWindow>
    {
    }
}
