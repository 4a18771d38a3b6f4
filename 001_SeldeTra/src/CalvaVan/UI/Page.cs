using DG.Tweening;
using RSG;
using UnityEngine;

namespace CalvaVan.UI
{
    /// <summary>
    /// One screen of a PageGroup (a direct child of it). Shown means its GameObject is active; its own tweens
    /// are used when the group passes none.
    /// </summary>
    [RequireComponent(typeof(RectTransform))]
    public class Page : MonoBehaviour
    {
        [SerializeField]
        private PageTweenSettings _tweenIn;
        [SerializeField]
        private PageTweenSettings _tweenOut;

        /// <summary>
        /// Resolves once the page is active and its tween in has played.
        /// </summary>
        public IPromise Show(PageTweenSettings tweenIn = null)
        {
            return Transit(true, tweenIn ?? _tweenIn);
        }

        /// <summary>
        /// Resolves once the tween out has played and the page is inactive.
        /// </summary>
        public IPromise Hide(PageTweenSettings tweenOut = null)
        {
            return Transit(false, tweenOut ?? _tweenOut);
        }

        private IPromise Transit(bool show, PageTweenSettings tween)
        {
            // A transition still running is finished first, so its promise resolves and its end state applies.
            DOTween.Kill(this, true);
            var promise = new Promise();
            if (tween == null || gameObject.activeSelf == show)
            {
                gameObject.SetActive(show);
                promise.Resolve();
                return promise;
            }
            gameObject.SetActive(true);
            tween.GetTween((RectTransform)transform).SetId(this).OnComplete(() =>
            {
                gameObject.SetActive(show);
                promise.Resolve();
            });
            return promise;
        }
    }
}
