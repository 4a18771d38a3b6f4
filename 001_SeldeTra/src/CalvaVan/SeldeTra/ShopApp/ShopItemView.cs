/*
 * A clickable shop tile that shows one sword, chest or spray paint. A SetItem overload stores the
 * entry, fills the name and price texts and reparents the supplied model under the tile. A click
 * then hands that model and entry back to ShopMainView, which opens the purchase panel.
 */
using CalvaVan.Common;
using CalvaVan.Utils;
using UnityEngine;
using UnityEngine.EventSystems;
using Zenject;

namespace CalvaVan.SeldeTra.ShopApp
{
    public class ShopItemView : MonoBehaviour, IPointerClickHandler 
    {
        [SerializeField]
        Transform _itemHolder;
        [SerializeField]
        TMPro.TMP_Text _nameText;
        [SerializeField]
        TMPro.TMP_Text _priceText;

        ShopMainView _mainView;
        GameObject _item;

        Sword _sword;
        RewardCollection _chest;
        RewardCollectionUpgrade _spray;

        public void SetItem(ShopMainView mainView, GameObject item, Sword sword)
        {
            SetBase(mainView, item);
            _sword = sword;
            _priceText.text = _sword.Price.ToString();
            _nameText.text = _sword.Name;
        }

        public void SetItem(ShopMainView mainView, GameObject item, RewardCollection chest)
        {
            SetBase(mainView, item);
            _chest = chest;
            _priceText.text = _chest.Price.ToString();
            _nameText.text = _chest.Name;
        }
        public void SetItem(ShopMainView mainView, GameObject item, RewardCollectionUpgrade spray)
        {
            SetBase(mainView, item);
            _spray = spray;
            _priceText.text = _spray.Price.ToString();
            _nameText.text = _spray.Name;
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            // Sword is checked first, then chest, then spray. ShopMainView calls SetItem once per
            // tile, so only one of these fields is set, and a click before any SetItem does
            // nothing.
            if (_sword != null)
            {
                _mainView.ShowItemPanel(_item, _sword);
            }
            else if (_chest != null)
            {
                _mainView.ShowItemPanel(_item, _chest);
            }
            else if (_spray != null)
            {
                _mainView.ShowItemPanel(_item, _spray);
            }
        }

        void SetBase(ShopMainView mainView, GameObject item)
        {
            _mainView = mainView;
            _item = item;
            // Passing false keeps the model's local position, rotation and scale, so it is placed
            // relative to the holder rather than keeping its world placement.
            _item.transform.SetParent(_itemHolder, false);
        }
    }
}
