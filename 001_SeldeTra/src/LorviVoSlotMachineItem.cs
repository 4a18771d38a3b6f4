/*
 * Fades and squashes a reel cell's image by how far the cell sits from y 0, measured in cell
 * heights.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using CalvaVan.Common;

public class LorviVoSlotMachineItem : MonoBehaviour {
  [SerializeField]
  private Image _image;
  [SerializeField]
  private Color _outsideColor;

  private RectTransform _imageTransform;
  private RectTransform _rectTransform;

  [SerializeField]
  private bool _scaleImage = true;
  private Color _innerColor = Color.white;
  private Vector3 _scale = Vector3.one;

  private void Awake() {
    _rectTransform = GetComponent<RectTransform>();
    _imageTransform = _image.GetComponent<RectTransform>();
  }

  public void SetItem(LorviVoItem item) {
    if (item != null) {
      _image.sprite = item.PowerUpSprite;
      UpdateImage();
    } else {
      // A null item hides the image, and later UpdateImage calls then return at once.
      _image.enabled = false;
    }
  }

  public void UpdateImage() {
    if (!_image.enabled)
      return;

    // At half a cell height from zero, value is 0.5, so the y scale is 0.9 and the colour is
    // halfway to _outsideColor. Lerp clamps, so farther cells stay at 0.8 and the outside colour.
    var value = Mathf.Abs(_rectTransform.anchoredPosition.y) / _rectTransform.sizeDelta.y;
    if (_scaleImage)
      _scale.y = Mathf.Lerp(1f, 0.8f, value);
    _imageTransform.localScale = _scale;
    _image.color = Color.Lerp(_innerColor, _outsideColor, value);
  }
}
