using UnityEngine;
using UnityEngine.UI;

namespace Temple
{
    public static class ImageExtensions
    {
        /// <summary>
        /// Sets the texture and resizes the image to it.
        /// </summary>
        public static void SetNativeTexture(this RawImage image, Texture texture)
        {
            image.texture = texture;
            image.SetNativeSize();
        }

        /// <summary>
        /// Sets the sprite and resizes the image to it.
        /// </summary>
        public static void SetNativeSprite(this Image image, Sprite sprite)
        {
            image.sprite = sprite;
            image.SetNativeSize();
        }
    }
}
