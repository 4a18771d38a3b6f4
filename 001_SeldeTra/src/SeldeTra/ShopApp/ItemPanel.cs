/*
 * Shows one shop item for confirmation: SetItem places a copy of the item in the holder and fills
 * name and price. BuyPanel creates a new promise that ConfirmPurchase resolves with the answer, so
 * BuyPanel must be called first.
 */
using Common.User;
using RSG;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace SeldeTra.ShopApp
{
  public class ItemPanel : MonoBehaviour
  {
    [SerializeField]
    private Transform _itemHolder;
    [SerializeField]
    private TMP_Text _itemText;
    [SerializeField]
    private TMP_Text _priceText;
    [SerializeField]
    private Button _confirmButton;

    [Inject]
    private void Construct(Player player)
    {
      _player = player;
    }

    private Promise<bool> _buyPromise;
    private Player _player;

    public void SetItem(GameObject item, string itemName, int itemPrice)
    {
      Duplicate(item);
      _itemText.text = itemName;
      _priceText.text = itemPrice.ToString();
      // E.g. 40 credits against a price of 50 disables the button; 50 credits enables it.
      _confirmButton.interactable = _player.PlayerState.credits >= itemPrice;
    }

    public IPromise<bool> BuyPanel()
    {
      _buyPromise = new Promise<bool>();
      return _buyPromise;
    }

    public void ConfirmPurchase(bool buy)
    {
      _buyPromise.Resolve(buy);
    }

    private void Duplicate(GameObject item)
    {
      _itemHolder.DestroyAllChildren();
      // A copy is placed here, so the object passed in stays where it was.
      var duplicateItem = Instantiate(item);
      duplicateItem.transform.SetParent(_itemHolder, false);
    }
  }
}
