/*
 * Shows one slot-machine item and shades it by its distance from the reel's centre line.
 */
namespace SeldeTra.BigBroccoliBashApp
{
    using UnityEngine;
    using UnityEngine.UI;

    public class LorviVoSlotMachineItem : MonoBehaviour
    {
        [SerializeField]
        private Image _image;
        [SerializeField]
        private Color _outsideColor;
        [SerializeField]
        private bool _scaleImage = true;

        private RectTransform _imageTransform;
        private RectTransform _rectTransform;
        private Color _innerColor = Color.white;
        private Vector3 _scale = Vector3.one;

        private void Awake()
        {
            _rectTransform = GetComponent<RectTransform>();
            _imageTransform = _image.GetComponent<RectTransform>();
        }

        public void SetItem(LorviVoItem item)
        {
            if (item != null)
            {
                _image.sprite = item.PowerUpSprite;
                UpdateImage();
            }
            else
            {
                // An empty slot hides its image, and UpdateImage then does nothing for it.
                _image.enabled = false;
            }
        }

        public void UpdateImage()
        {
            if (!_image.enabled)
            {
                return;
            }
            // factor is the distance from y = 0 in item heights. At the centre it is 0, giving
            // full height and the white inner tint; at one item height or more (Lerp clamps) the
            // image is squashed to 0.8 height and fully tinted with _outsideColor. Half an item
            // away gives 0.9 height.
            var factor = Mathf.Abs(_rectTransform.anchoredPosition.y) / _rectTransform.sizeDelta.y;
            if (_scaleImage)
            {
                // Only y is scaled; with _scaleImage off the scale stays at one.
                _scale.y = Mathf.Lerp(1f, 0.8f, factor);
            }
            _imageTransform.localScale = _scale;
            _image.color = Color.Lerp(_innerColor, _outsideColor, factor);
        }
    }
}
