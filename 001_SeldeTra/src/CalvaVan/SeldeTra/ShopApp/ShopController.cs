/*
 * Sends shop purchases to the backend and, for swords and chests, fires a purchase signal once the
 * backend call completes. It also picks a random subset of a list for display, seeded by the
 * current UTC day.
 */
using GalnoRex;
using CalvaVan.Common;
using CalvaVan.Common.Signals;
using System.Collections.Generic;
using UnityEngine;
using Zenject;

namespace CalvaVan.SeldeTra.ShopApp
{
    public sealed class ShopController
    {
        BackendService _backendService;
        BuySwordSignal.Trigger _buySwordTrigger;
        BuyChestSignal.Trigger _buyChestTrigger;

        [Inject]
        void Construct(BackendService backendService, BuySwordSignal.Trigger buySwordTrigger, BuyChestSignal.Trigger buyChestTrigger)
        {
            _backendService = backendService;
            _buySwordTrigger = buySwordTrigger;
            _buyChestTrigger = buyChestTrigger;
        }

        public void BuyItem(Sword sword)
        {
            // The signal fires only inside the Done callback, so it waits until the BuySword
            // promise resolves.
            _backendService.BuySword(sword.Id, 1).Done(vo =>
            {
                _buySwordTrigger.Fire(sword);
            });
        }
        
        public void BuyItem(RewardCollection chest)
        {
            // chest.Level is sent with the id; for chests shown in the shop, ShopChestView has
            // already set it to 1.
            _backendService.BuyRewardCollection(chest.Id, chest.Level).Done(vo =>
            {
                _buyChestTrigger.Fire(chest);
            });
        }
        public void BuyItem(RewardCollectionUpgrade spray)
        {
            _backendService.BuyRewardCollectionUpgrade(spray.Id);
        }
        public List<T> GetObjects<T>(List<T> objecList, float amount)
        {
            var result = new List<T>();
            var shuffle = Shuffle(objecList);
            // Caps the count at the list size: with 5 items and amount 3 the first 3 shuffled
            // items are returned, and with 2 items both are. The loop compares int i against the
            // float amount.
            amount = Mathf.Min(amount, shuffle.Count);

            for (int i = 0; i < amount; i++)
            {
                result.Add(shuffle[i]);
            }
            return result;
        }

        private List<T> Shuffle<T>(List<T> list)
        {
            // Seeding with the UTC day of year gives the same order for the same input all day and
            // a new order the next day. Swaps happen in place, so the caller's list is reordered
            // as well as returned.
            System.Random random = new System.Random(System.DateTime.UtcNow.DayOfYear);
            int listCount = list.Count;

            for (int m = 0; m < listCount; m++)
            {
                // r stays in [m, listCount - 1] because NextDouble is below 1: with listCount 5
                // and m 2, a draw of 0.5 gives r = 2 + (int)1.5 = 3.
                int r = m + (int)(random.NextDouble() * (listCount - m));
                T item = list[r];
                list[r] = list[m];
                list[m] = item;
            }
            return list;
        }
    }
}
