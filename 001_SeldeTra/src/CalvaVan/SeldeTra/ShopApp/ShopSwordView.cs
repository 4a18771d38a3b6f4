/*
 * Shows one sword in the shop. Zenject's factory passes in the Sword; the view tints its shield
 * from the sword's ShieldColor string and starts downloading the sword image into its RawImage.
 */
using Common.Content;
using Common.Download;
using Temple;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace SeldeTra.ShopApp
{
    public class ShopSwordView : MonoBehaviour
    {
        public Sword Sword { get; private set; }
        [SerializeField]
        private RawImage _swordImage;
        [SerializeField]
        private Image _shieldImage;

        [Inject]
        public void Construct(Sword sword, ImageDownloadSpinner imageDownloader)
        {
            Sword = sword;
            _shieldImage.color = sword.ShieldColor.ParseHtmlColor();
            imageDownloader.DownloadTo(sword.ImageUrl, _swordImage);
        }

        public class Factory : Factory<Sword, ShopSwordView> { }
    }
}
