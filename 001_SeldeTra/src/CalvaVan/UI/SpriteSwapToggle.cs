/*
 * A Button whose on/off state lives only in its target Image's sprite: setting it swaps between
 * the default and selected sprites, and reading it checks whether the selected sprite is the one
 * shown.
 */
using UnityEngine;
using UnityEngine.UI;

namespace CalvaVan.UI
{
    [RequireComponent(typeof(Image))]
    public class SpriteSwapToggle : Button
    {
        [SerializeField]
        Sprite _defaultSprite;
        [SerializeField]
        Sprite _selectedSprite;

        private Image _image;

        public bool IsToggledOn
        {
            set
            {
                _image.sprite = value ? _selectedSprite : _defaultSprite;
            }
            get
            {
                return _image.sprite == _selectedSprite;
            }
        }

        protected override void Awake()
        {
            base.Awake();
            _image = targetGraphic as Image;
        }
    }
}
