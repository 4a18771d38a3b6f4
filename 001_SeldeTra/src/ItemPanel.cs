/*
 * A purchase confirmation panel. SetItem shows a copy of the item's model together with its name
 * and price. BuyPanel returns a promise that ConfirmPurchase resolves with the player's choice.
 */
using DG.Tweening;
using CalvaVan.Common.User;
using RSG;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

public class ItemPanel : MonoBehaviour
{
    [SerializeField]
    Transform _itemHolder;
    [SerializeField]
    TMPro.TMP_Text _itemText;
    [SerializeField]
    TMPro.TMP_Text _priceText;
    [SerializeField]
    Button _confirmButton;

    Player _player;
    Promise<bool> _buyPromise;

    [Inject]
    void Construct(Player player)
    {
        _player = player;
    }

    public void SetItem(GameObject item, string itemName, int itemPrice)
    {
        Duplicate(item);
        
        _itemText.text = itemName;
        _priceText.text = itemPrice.ToString();

        // Confirm is clickable only when credits cover the price: 100 credits against a price of
        // 150 disables it, while 150 credits enables it.
        _confirmButton.interactable = _player.PlayerState.credits >= itemPrice;
    }

    public IPromise<bool> BuyPanel()
    {
        _buyPromise = new Promise<bool>();
        return _buyPromise;
    }

    public void ConfirmPurchase(bool buy)
    {
        // BuyPanel must run first, because this resolves the promise it created.
        _buyPromise.Resolve(buy);
    }

    void Duplicate(GameObject item)
    {
        // The holder is cleared first, so only the latest item's copy is shown.
        _itemHolder.DestroyAllChildren();
        var copyItem = Instantiate(item);
        copyItem.transform.SetParent(_itemHolder, false);
    }
}
