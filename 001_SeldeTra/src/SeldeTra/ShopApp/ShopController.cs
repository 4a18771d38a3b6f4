/*
 * Sends shop purchases to the backend. For swords and chests it fires the matching buy signal once
 * the backend call resolves, while spray upgrades are only sent. It also picks display items by
 * shuffling with a generator seeded by the UTC day of the year.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Common;
using GalnoRex;
using RSG;
using Zenject;

namespace SeldeTra.ShopApp
{
  public sealed class ShopController
  {
    private BackendService _backendService;
    private BuySwordSignal.Trigger _buySwordTrigger;
    private BuyChestSignal.Trigger _buyChestTrigger;

    private System.Random _dayRandom;

    [Inject]
    private void Construct(BackendService backendService, BuySwordSignal.Trigger buySwordTrigger, BuyChestSignal.Trigger buyChestTrigger)
    {
      _backendService = backendService;
      _buySwordTrigger = buySwordTrigger;
      _buyChestTrigger = buyChestTrigger;
      // DayOfYear runs from 1 to 366, so instances built on the same UTC day share a seed and give
      // the same picks; the same date in other years does too.
      _dayRandom = new Random(DateTime.UtcNow.DayOfYear);
    }

    public void BuyItem(Common.Content.Sword sword)
    {
      _backendService.BuySword(sword.Id, 1)
        .Done(vo =>
        {
          _buySwordTrigger.Fire(sword);
        });
    }

    public void BuyItem(Common.Content.RewardCollection chest)
    {
      // Chests are bought by id together with their current level.
      _backendService.BuyRewardCollection(chest.Id, chest.Level)
        .Done(vo =>
        {
          _buyChestTrigger.Fire(chest);
        });
    }

    public void BuyItem(Common.Content.RewardCollectionUpgrade spray)
    {
      _backendService.BuyRewardCollectionUpgrade(spray.Id);
    }

    /// <summary>
    /// Shuffles the passed list with the day-seeded generator, then copies at most its first three
    /// items into a new list, e.g. a list of two gives both. Each call advances the shared
    /// generator, so call order affects the picks.
    /// </summary>
    public List<T> GetObjects<T>(List<T> objecList, float amount)
    {
      objecList.Shuffle(_dayRandom);
      return new List<T>(objecList.Take(3));
    }
  }
}
