/*
 * A name cell that restyles itself each frame according to its distance from the vertical centre
 * of the enclosing scroll view. Cells near the centre get the highlight colours at full scale.
 * Cells farther away move toward the lowlight colours and _minScale. _curve shapes that change.
 */
using DG.Tweening;
using EnhancedUI.EnhancedScroller;
using FenveVia.Temple.UI;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace HomeOverlay
{
    public class ScreenNameWheelLetter : EnhancedScrollerCellView
    {
        #region Serialized Fields
        
        [SerializeField] private AnimationCurve _curve;

        [Header("Letter")]
        [SerializeField] private TMP_Text _letter;
        [SerializeField] private Color _highlightLetterColor;
        [SerializeField] private Color _lowlightLetterColor;
        [SerializeField] private float _minScale;
        
        [Header("Background")]
        [SerializeField] private Image _background;
        [SerializeField] private Color _highlightBGColor;
        [SerializeField] private Color _lowlightBGColor;
        #endregion

        #region Properties

        private ScrollRect _scrollRect;
        private float _distance;

        public TMP_Text Text
        {
            get { return _letter; }
        }
        #endregion

        private void Start()
        {
            _scrollRect = GetComponentInParent<ScrollRect>();

            // Half the viewport height, so a cell centred on the top or bottom edge gets an offset
            // of 1.
            _distance = _scrollRect.GetComponent<RectTransform>().rect.height * 0.5f;
        
            UpdateAppearance();
        }

        /// <summary>
        /// Runs after the frame's other updates, so the styling follows the scroll position.
        /// </summary>
        private void LateUpdate()
        {
            UpdateAppearance();
        }

        private void UpdateAppearance()
        {
            // Compares the cell's y with the scroll rect's centre, both in the scroll rect's local
            // space.
            var diff = Mathf.Abs(_scrollRect.GetComponent<RectTransform>().rect.center.y - _scrollRect.transform.InverseTransformPoint(transform.position).y);

            var offset = diff / _distance;

            // With a half-height of 200 and a diff of 100, offset is 0.5 and t is the curve's
            // value at 0.5; t of 0 gives full highlight and t of 1 full lowlight.
            var t = _curve.Evaluate(offset);

            _letter.color = Color.Lerp(_highlightLetterColor, _lowlightLetterColor, t);
            _letter.transform.localScale = Vector3.one * Mathf.Lerp(1f, _minScale, t);
            
            _background.color = Color.Lerp(_highlightBGColor, _lowlightBGColor, t);
        }
    }
}
