/*
 * Keeps the sign of a transform's x and y scale in line with two flags, applied in Awake and again
 * on every property set.
 */
using UnityEngine;

namespace FenveVia.Temple.UI
{
    /// <summary>
    /// Mirrors a UI element horizontally and/or vertically, by the sign of its scale.
    /// </summary>
    public class UIFlipEffect : MonoBehaviour
    {
        [SerializeField] private bool _flipHorizontal;
        [SerializeField] private bool _flipVertical;

        public bool FlipHorizontal
        {
            get { return _flipHorizontal; }
            set
            {
                _flipHorizontal = value;
                Apply();
            }
        }

        public bool FlipVertical
        {
            get { return _flipVertical; }
            set
            {
                _flipVertical = value;
                Apply();
            }
        }

        private void Awake()
        {
            Apply();
        }

        private void Apply()
        {
            Vector3 scale = transform.localScale;
            // Taking the absolute value first keeps the size and makes Apply repeatable: setting a
            // flag to true twice leaves x at -|x| rather than flipping it back.
            scale.x = Mathf.Abs(scale.x) * (_flipHorizontal ? -1f : 1f);
            scale.y = Mathf.Abs(scale.y) * (_flipVertical ? -1f : 1f);
            transform.localScale = scale;
        }
    }
}
