/*
 * A list row whose content is set once at injection: Construct gets the sword from the factory's
 * Create argument and the scene's main view, names the GameObject after the sword, shows its name
 * and loads its image.
 */
using Common.Content;
using Common.Download;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace CalvaVan.SeldeTra.SwordCollectionApp
{
    /// <summary>
    /// One of the player's swords on the list page; a tap opens its detail page.
    /// </summary>
    public class SwordListItemView : MonoBehaviour
    {
        public class Factory : Factory<Sword, SwordListItemView> { }

        [SerializeField] private RawImage _swordImage;
        [SerializeField] private TMP_Text _swordName;

        private Sword _sword;
        private SwordCollectionMainView _mainView;

        [Inject]
        private void Construct(Sword sword, SwordCollectionMainView mainView, ImageDownloadSpinner imageDownloader)
        {
            _sword = sword;
            _mainView = mainView;

            gameObject.name = sword.Name;
            _swordName.text = sword.Name;
            imageDownloader.DownloadTo(sword.ImageUrl, _swordImage);
        }

        public void ShowDetailPage()
        {
            // Goes through the main view so the page switch and the detail fill happen together.
            _mainView.ShowSwordDetails(_sword);
        }
    }
}
