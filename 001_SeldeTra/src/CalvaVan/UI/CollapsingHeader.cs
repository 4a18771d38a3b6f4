using DG.Tweening;
using UnityEngine;

namespace CalvaVan.UI
{
    /// <summary>
    /// A header that slides up out of view as its list scrolls on, and back as it scrolls back (CollapseDriver
    /// feeds it the scroll).
    /// </summary>
    [RequireComponent(typeof(RectTransform))]
    public class CollapsingHeader : MonoBehaviour
    {
        [SerializeField]
        private float _showDuration = 0.2f;

        private RectTransform _rectTransform;
        private Vector2 _shownPosition;

        /// <summary>
        /// How far the header is pushed up: 0 when shown, its height when collapsed.
        /// </summary>
        public float CurrentDelta { get; private set; }

        private void Awake()
        {
            _rectTransform = (RectTransform)transform;
            _shownPosition = _rectTransform.anchoredPosition;
        }

        /// <summary>
        /// Follows the content's move since the scroll direction last changed.
        /// </summary>
        public void Scroll(Vector2 delta)
        {
            DOTween.Kill(this);
            SetDelta(Mathf.Clamp(delta.y, 0f, _rectTransform.rect.height));
        }

        public void ShowHeader()
        {
            DOTween.Kill(this);
            DOTween.To(() => CurrentDelta, SetDelta, 0f, _showDuration).SetId(this);
        }

        private void SetDelta(float delta)
        {
            CurrentDelta = delta;
            _rectTransform.anchoredPosition = _shownPosition + new Vector2(0f, delta);
        }
    }
}
