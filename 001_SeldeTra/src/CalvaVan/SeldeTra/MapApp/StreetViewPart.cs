/*
 * One background segment of the street panorama. It takes its width from its downloaded texture,
 * so the layout widens to each image's pixel width.
 */
using CalvaVan.Utils;
using Temple;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace CalvaVan.SeldeTra.MapApp
{
    public class StreetViewPart : MonoBehaviour
    {
        [SerializeField]
        private RawImage _image;
        [SerializeField]
        private AspectRatioFitter _aspectRatio;
        [SerializeField]
        private LayoutElement _layoutElement;

        public class Factory : Factory<string, StreetViewPart>
        {
        }

        /// <summary>
        /// InjectOptional allows creation with no image location. In that case, or for an empty
        /// string, the part collapses to zero minimum width and nothing is downloaded.
        /// </summary>
        [Inject]
        private void Construct([InjectOptional] string imageLocation, IAssetDownloader<Texture2D> imageDownloader)
        {
            if (string.IsNullOrEmpty(imageLocation))
            {
                _layoutElement.minWidth = 0;
                return;
            }

            imageDownloader.Download(imageLocation)
                .Done((t) =>
                {
                    // The download callback can arrive after this part has been destroyed. Unity
                    // then treats _image as null, and the callback does nothing.
                    if (_image != null)
                    {
                        _image.SetNativeTexture(t);
                        _layoutElement.minWidth = t.width;
                    }
                });
        }
    }
}
