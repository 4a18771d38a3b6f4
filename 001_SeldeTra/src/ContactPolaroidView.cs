/*
 * Shows one gallery polaroid. It tilts the holder at random, hides the image while the texture
 * downloads from the URL, and reveals the image when the download promise resolves.
 */
using Common.Download;
using Temple;
using UI;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

public class ContactPolaroidView : MonoBehaviour
{
    [SerializeField] private RawImage _image;
    [SerializeField] private Transform _contentHolder;

    private IAssetDownloader<Texture2D> _imageDownloader;

    [Inject]
    private void Construct(IAssetDownloader<Texture2D> imageDownloader)
    {
        _imageDownloader = imageDownloader;
    }

    public void SetImage(string url)
    {
        // Random.Range with int arguments excludes the maximum, so the tilt is a whole number of
        // degrees from -7 to 6.
        _contentHolder.localEulerAngles = new Vector3(0, 0, Random.Range(-7, 7));
        _image.enabled = false;
        _imageDownloader.Download(url).Then(tex =>
        {
            SetTexture(tex, _image);
        });
    }

    private void SetTexture(Texture2D tex, RawImage image)
    {
        image.SetNativeTexture(tex);
        image.enabled = true;
    }

    /// <summary>
    /// The factory takes no runtime arguments.
    /// </summary>
    public class Factory : Factory<ContactPolaroidView> { }
}
