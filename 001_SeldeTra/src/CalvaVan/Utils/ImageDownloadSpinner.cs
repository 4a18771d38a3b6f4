/*
 * Shows a spinner over a RawImage while a texture downloads. DownloadTo hides the image and
 * parents a spinner instance to it. On either outcome it removes the spinner and shows the image
 * again; only success swaps in the new texture.
 */
using Temple;
using UnityEngine;
using UnityEngine.UI;

namespace Common.Download
{
    public sealed class ImageDownloadSpinner
    {
        [System.Serializable]
        public class Settings
        {
            public Spinner SpinnerPrefab;
        }

        private readonly IAssetDownloader<Texture2D> _textureDownloader;
        private Settings _settings;

        public ImageDownloadSpinner(IAssetDownloader<Texture2D> textureDownloader, Settings settings)
        {
            _settings = settings;
            _textureDownloader = textureDownloader;
        }

        public void DownloadTo(string fileOrUrl, RawImage image)
        {
            // A null image or an empty source does nothing, so no spinner is created.
            if (image == null || string.IsNullOrEmpty(fileOrUrl))
            {
                return;
            }
            image.enabled = false;
            var spinner = Object.Instantiate<Spinner>(_settings.SpinnerPrefab);
            // Passing false keeps the prefab's local position and size relative to the image
            // instead of its world placement.
            spinner.transform.SetParent(image.transform, false);
            _textureDownloader.Download(fileOrUrl).Done(tex =>
                                                        {
                                                            // Unity objects compare equal to null once
                                                            // destroyed, so these checks skip an image or
                                                            // spinner removed while the download was pending.
                                                            if (image != null)
                                                            {
                                                                image.SetNativeTexture(tex);
                                                                image.enabled = true;
                                                            }
                                                            if (spinner != null)
                                                            {
                                                                Object.Destroy(spinner.gameObject);
                                                            }
                                                        },
                                                        ex =>
                                                        {
                                                            // On failure the image is shown again with whatever
                                                            // texture it already had.
                                                            if (image != null)
                                                            {
                                                                image.enabled = true;
                                                            }
                                                            if (spinner != null)
                                                            {
                                                                Object.Destroy(spinner.gameObject);
                                                            }
                                                        });
        }
    }
}
