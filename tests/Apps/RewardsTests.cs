using System;
using System.Collections.Generic;
using System.Linq;
using Common.Content;
using Common.Repositories;
using Common.RewardOverlay;
using Common.User;
using GalnoRex;
using GalnoRex.Content;
using SeldeTra.ShopApp;
using SeldeTra.Stubs.GameServer;
using UnityEngine;
using Xunit;
using Zenject;
using static SeldeTra.Tests.App;

namespace SeldeTra.Tests.Apps
{
    public class RewardsTests : IDisposable
    {
        private readonly GameServer _server = new GameServer(0);

        public RewardsTests()
        {
            NewDevice();
            _server.Start();
        }

        public void Dispose()
        {
            Stop();
            _server.Dispose();
        }

        // What the overlay's views are told to show, in order.
        private static List<string> Shown(RewardController rewards)
        {
            var shown = new List<string>();
            rewards.OnCredits += r => shown.Add("credits " + r.amount);
            rewards.OnSwordUnlock += r => shown.Add("sword " + r.swordId);
            rewards.OnContentItem += r => shown.Add(r.type + " " + r.contentItemId);
            rewards.OnChest += r => shown.Add("chest " + r.rewardCollectionId + " level " + r.level);
            rewards.OnSpraypaint += r => shown.Add("spray level " + r.level);
            rewards.OnBankedSwordUnlock += r => shown.Add("banked sword " + r.id + " " + r.cmd);
            return shown;
        }

        // The overlay's views ask for the next reward until none is left and the overlay closes.
        private static void ShowAll(RewardController rewards)
        {
            Until(() => Loaded(Resources.Load<AppSettings>("AppSettings").RewardScene));
            while (rewards.TriggerNextReward())
            {
                EngineHost.Tick();
            }
        }

        [Fact]
        public void Shop_Purchases_ChangeCredits_AndTheOverlayShowsWhatWasBought()
        {
            var container = SignedIn(_server, NewUser("shopper"));
            var scene = new GameObject("ShopApp");
            scene.SetActive(false);
            var context = scene.AddComponent<SceneContext>();
            context.Installers.Add(scene.AddComponent<ShopAppInstaller>());
            scene.SetActive(true);
            var shop = context.Container.Resolve<ShopController>();
            var rewards = container.Resolve<RewardController>();
            var shown = Shown(rewards);
            var bought = new List<string>();
            container.Resolve<BuySwordSignal>().Event += s => bought.Add(s.Name);
            container.Resolve<BuyChestSignal>().Event += c => bought.Add(c.Name);
            Until(() => container.Resolve<SwordRepository>().GetSwordById(102) != null && container.Resolve<RewardCollectionUpgradeRepository>().GetAllRewardCollectionsUpgrades().Any());

            // One purchase after another, each from the item panel's confirmation; the shop's chest view sets its chest to level 1.
            shop.BuyItem(container.Resolve<SwordRepository>().GetSwordById(102));
            Until(() => bought.Count == 1);
            var chest = container.Resolve<RewardCollectionRepository>().GetRewardCollectionWithId(1301);
            chest.Level = 1;
            shop.BuyItem(chest);
            Until(() => bought.Count == 2);
            shop.BuyItem(container.Resolve<RewardCollectionUpgradeRepository>().GetAllRewardCollectionsUpgrades().First(u => u.Level == 2));
            Until(() => container.Resolve<PlayerController>().GetSprayPaints(2) == 1);

            Assert.Equal(new[] { "Frost Sword", "Wooden Chest" }, bought);
            Assert.Equal(1000 - 250 - 300 - 150, container.Resolve<PlayerController>().GetCredits());
            ShowAll(rewards);
            Assert.Equal(new[] { "sword 102", "chest 1301 level 1", "spray level 2" }, shown);
            Assert.False(Loaded("RewardOverlay"));
        }

        [Fact]
        public void Overlay_AtStart_QueuesHeldChestsAndBankedSwords_AnUpgradedChestsRewardsComeFirst_ThenItCloses()
        {
            var container = SignedIn(_server, NewUser("opener"));
            var backend = container.Resolve<BackendService>();
            Settle(backend.BuyRewardCollection(1301, 1));
            Settle(backend.BuyRewardCollectionUpgrade(1401));
            var me = _server.Player(backend.AuthToken).Me;
            me.swords.Single().cmd = "sword-external-unlock";

            // The next start: the held chest and the sword banked outside the app are queued, and the overlay scene opens.
            container = App.Start(_server);
            var rewards = container.Resolve<RewardController>();
            var shown = Shown(rewards);
            SignedIn(_server, container: container);
            Until(() => Loaded("RewardOverlay"));
            Assert.True(rewards.TriggerNextReward());
            Assert.Equal(new[] { "chest 1301 level 1" }, shown);

            // The chest page's spray paint button: the chest opens at level 2, and what it gives is shown before the banked sword.
            var chest = new GalnoRex.EventsResponseVO.Event.RewardCollectionData { rewardCollectionId = 1301, level = 1, amount = 1 };
            Settle(rewards.UpgradeChest(chest));
            Assert.Empty(me.rewardCollections.Where(c => c.amount > 0));
            ShowAll(rewards);
            Assert.Equal(new[] { "chest 1301 level 1", "credits 50", "sword 102", "banked sword 101 sword-external-unlock" }, shown);
            Assert.False(Loaded("RewardOverlay"));
        }

        [Fact]
        public void DailyReward_Taken_ShowsItsReward_AndTheStartWaitsUntilTheOverlayCloses()
        {
            var container = SignedIn(_server, NewUser("daily"));
            var player = container.Resolve<PlayerController>();
            var rewards = container.Resolve<RewardController>();
            var shown = Shown(rewards);
            var dailyReward = container.Resolve<DailyRewardRepository>();
            Until(() => dailyReward.GetDailyReward(player.GetDailyRewardId()) != null);

            // The claimed wobble's slot: a character.
            var slot = dailyReward.GetDailyReward(player.GetDailyRewardId()).Slots.Single(s => s.slotNumber == 7);
            Settle(rewards.GetDailyReward(slot, player.GetDailyRewardId()));
            Assert.False(player.IsEligibleForDailyReward());
            var closed = false;
            rewards.WaitUntilOverlayIsClosed().Done(() => closed = true);
            ShowAll(rewards);
            Assert.True(closed);
            Assert.Equal(new[] { "character 202" }, shown);
            Assert.Equal(_server.Content["character"].Single(c => (uint)c["id"] == 202)["name"].ToString(),
                container.Resolve<ContentLookup>().GetNameForContent(202, ContentType.character));
        }
    }
}
