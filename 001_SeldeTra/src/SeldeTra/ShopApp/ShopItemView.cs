/*
 * One shop tile. Each SetItem overload takes the main view, a display object and a sword, chest or
 * spray, moves the object into the holder, and shows its name and price. A click hands the object
 * and its content back to ShopMainView.ShowItemPanel.
 */
using Common.Content;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;

namespace SeldeTra.ShopApp
{
  public class ShopItemView : MonoBehaviour, IPointerClickHandler
  {
    [SerializeField]
    private Transform _itemHolder;
    [SerializeField]
    private TMP_Text _nameText;
    [SerializeField]
    private TMP_Text _priceText;

    private ShopMainView _mainView;
    private GameObject _item;
    private Sword _sword;
    private RewardCollection _chest;
    private RewardCollectionUpgrade _spray;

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

    /// <summary>
    /// Checked in fixed order: sword, then chest, then spray; with none set, a click does nothing.
    /// </summary>
    public void OnPointerClick(PointerEventData eventData)
    {
      if(_sword!=null)
      {
        _mainView.ShowItemPanel(_item, _sword);
      }
      else if(_chest!=null)
      {
        _mainView.ShowItemPanel(_item, _chest);
      }
      else if(_spray!=null)
      {
        _mainView.ShowItemPanel(_item, _spray);
      }
    }

    /// <summary>
    /// The display object itself is moved, not copied; worldPositionStays false gives it local
    /// layout under the holder.
    /// </summary>
    private void SetBase(ShopMainView mainView, GameObject item)
    {
      _mainView = mainView;
      _item = item;
      _item.transform.SetParent(_itemHolder, false);
    }
  }
}
