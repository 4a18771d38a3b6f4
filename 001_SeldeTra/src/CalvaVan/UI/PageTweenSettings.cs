using System;
using DG.Tweening;
using UnityEngine;

namespace CalvaVan.UI
{
    /// <summary>
    /// A transition of a page or window: it moves (in units of the rect's own size, from its anchor) and
    /// scales from one state to another. A zero duration makes it immediate.
    /// </summary>
    [Serializable]
    public class PageTweenSettings
    {
        [SerializeField]
        private float _duration;
        [SerializeField]
        private float _delay;
        [SerializeField]
        private Ease _ease = Ease.OutQuad;
        [SerializeField]
        private Vector2 _fromPosition;
        [SerializeField]
        private Vector2 _toPosition;
        [SerializeField]
        private float _fromScale = 1f;
        [SerializeField]
        private float _toScale = 1f;

        /// <summary>
        /// Puts the target at the start state at once and returns the (playing) tween to the end state.
        /// </summary>
        public Tween GetTween(RectTransform target)
        {
            Vector2 size = target.rect.size;
            target.anchoredPosition = Vector2.Scale(_fromPosition, size);
            target.localScale = Vector3.one * _fromScale;
            return DOTween.Sequence()
                .Join(target.DOAnchorPos(Vector2.Scale(_toPosition, size), _duration).SetEase(_ease))
                .Join(target.DOScale(_toScale, _duration).SetEase(_ease))
                .SetDelay(_delay);
        }
    }
}
