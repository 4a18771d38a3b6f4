/*
 * The shop model for one chest: injection sets the chest's Level to 1 and clones the prefab at
 * index Level - 1 under this object, so the first prefab is always used.
 */
using Common.Content;
using UnityEngine;
using Zenject;

public class ShopChestView : MonoBehaviour
{
    [SerializeField]
    GameObject[] _chestPrefabs;

    public RewardCollection Chest { get; private set; }

    [Inject]
    public void Construct(RewardCollection chest)
    {
        Chest = chest;
        chest.Level = 1;

        var chestModel = Instantiate(_chestPrefabs[chest.Level - 1]);
        chestModel.transform.SetParent(this.transform, false);
    }

    public class Factory : Factory<RewardCollection, ShopChestView>
    {
    }
}
