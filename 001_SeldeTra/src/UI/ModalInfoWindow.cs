/*
 * An info popup that plays its intro tween in Start and, when the yes button is pressed, plays its
 * outro tween and destroys itself once that tween completes.
 */
using UnityEngine;
using UnityEngine.UI;
using CalvaVan.UI;
using DG.Tweening;

namespace UI
{
    public class ModalInfoWindow : MonoBehaviour
    {
        [SerializeField]
        PageTweenSettings _pageTweenIn;
        [SerializeField]
        PageTweenSettings _pageTweenOut;
        [SerializeField]
        private Button _yesButton;

        // ReSharper disable once UnusedMember.Local
        private void Start()
        {
            _yesButton.onClick.AddListener(CloseWindow);
            _pageTweenIn.GetTween(transform as RectTransform).SetId(this).Play();
        }

        private void CloseWindow()
        {
            // Destroying only in OnComplete lets the outro finish on screen first.
            _pageTweenOut.GetTween(transform as RectTransform).SetId(this).Play().OnComplete(() =>
            {
                Destroy(gameObject);
            });
        }
    }
}
