/*
 * Unity view that, once Zenject injects a BrowserController, hands it the RectTransform the web
 * view should cover and wires the close button to BrowserController.Close, removing that listener
 * on destroy.
 */
using Common.Browser;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

public class BrowserMainView : MonoBehaviour
{
    [SerializeField] private RectTransform _browserRect;
    [SerializeField] private Button _closeButton;

    private BrowserController _browserController;

    [Inject]
    private void Construct(BrowserController browserController)
    {
        _browserController = browserController;
        browserController.SetBrowserRect(_browserRect);
    }

    private void Start()
    {
        _closeButton.onClick.AddListener(_browserController.Close);
    }

    private void OnDestroy()
    {
        _closeButton.onClick.RemoveListener(_browserController.Close);
    }
}
