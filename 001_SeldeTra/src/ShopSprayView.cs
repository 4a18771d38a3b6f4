/*
 * Shows a reward-collection upgrade in the shop, choosing its spray and ink sprites by the
 * upgrade's level.
 */
using Common.Content;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

public class ShopSprayView : MonoBehaviour
{
    public RewardCollectionUpgrade Spray { get; private set; }

    [SerializeField]
    private Image _sprayImage;
    [SerializeField]
    private Image _inkImage;

    [SerializeField]
    private Sprite[] _spraySprites;
    [SerializeField]
    private Sprite[] _inkSprites;

    [Inject]
    public void Construct(RewardCollectionUpgrade spray)
    {
        Spray = spray;

        // Level 2 maps to index 0, level 3 to index 1, and so on. Both sprite arrays need an entry
        // at Level - 2, and a level below 2 gives a negative index.
        int index = Spray.Level - 2;
        _sprayImage.sprite = _spraySprites[index];
        _inkImage.sprite = _inkSprites[index];
    }

    public class Factory : Factory<RewardCollectionUpgrade, ShopSprayView> { }
}
