/*
 * Tests of the rewards path against a local GameServer. The path covers shop purchases, the reward
 * overlay's queue, chest and spray paint pages, banked swords, daily rewards and a sword's
 * level-up. Each test signs in a new user through App, then drives the backend or a scene's views.
 * It ticks frames with Until until a condition holds, then checks both what RewardController
 * raised through its events and the server's own player record. xUnit builds a new instance for
 * each Fact, so each test gets its own device and started server, and Dispose resets the app
 * before the server goes. Shown and ShowAll record and drain the overlay's queue; OpenShop and
 * OverlayViews build scenes with the SceneParts helpers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CalvaVan.UI;
using Common;
using Common.Content;
using Common.Repositories;
using Common.RewardOverlay;
using Common.RewardOverlay.Installers;
using Common.Signals;
using Common.User;
using GalnoRex;
using GalnoRex.Content;
using GalnoRex.Signals;
using SeldeTra.BigBroccoliBashApp;
using SeldeTra.History;
using SeldeTra.RewardsApp;
using SeldeTra.RewardsApp.RewardViews;
using SeldeTra.ShopApp;
using SeldeTra.Stubs.GameServer;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using Zenject;
using static SeldeTra.Tests.App;
using static SeldeTra.Tests.SceneParts;

namespace SeldeTra.Tests.Apps
{
    public class RewardsTests : IDisposable
    {
        /// <summary>
        /// Each test has its own server, so a test that edits _server.Content before signing in
        /// (start_state) changes only its own player.
        /// </summary>
        private readonly GameServer _server = new GameServer(0);

        public RewardsTests()
        {
            // A fresh data directory, so no stored session or PlayerPrefs from an earlier test
            // exist; SignedIn's register path needs the login scene, which only a device without a
            // session reaches.
            NewDevice();
            _server.Start();
        }

        public void Dispose()
        {
            // Resets ProjectContext and EngineHost, so the next test's Start builds a whole new
            // world.
            Stop();
            _server.Dispose();
        }

        // What the overlay's views are told to show, in order.
        private static List<string> Shown(RewardController rewards)
        {
            // Handlers append as the controller raises its events, so the list grows only while
            // frames or calls run; a chest reward reads e.g. "chest 1301 level 1".
            var shown = new List<string>();
            rewards.OnCredits += r => shown.Add("credits " + r.amount);
            rewards.OnSwordUnlock += r => shown.Add("sword " + r.swordId);
            rewards.OnContentItem += r => shown.Add(r.type + " " + r.contentItemId);
            rewards.OnChest += r => shown.Add("chest " + r.rewardCollectionId + " level " + r.level);
            rewards.OnSpraypaint += r => shown.Add("spray level " + r.level);
            // Banked swords record the command too, so a test can tell which command the server
            // gave.
            rewards.OnBankedSwordUnlock += r => shown.Add("banked sword " + r.id + " " + r.cmd);
            return shown;
        }

        // The overlay's views ask for the next reward until none is left and the overlay closes.
        private static void ShowAll(RewardController rewards)
        {
            // The overlay scene's name comes from the AppSettings asset; rewards are only
            // triggered once that scene has loaded.
            Until(() => Loaded(Resources.Load<AppSettings>("AppSettings").RewardScene));
            // Each true return hands one reward to a view, and a frame runs before the next is
            // asked for; the loop stops at the first false.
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
            // The object is inactive while SceneContext and its installer are added: Awake waits
            // for activation, so the context sees its installer when it runs.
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
            // BuyItem needs the repositories' objects, so the test waits until sword 102 and the
            // chest upgrades have loaded.
            Until(() => container.Resolve<SwordRepository>().GetSwordById(102) != null && container.Resolve<RewardCollectionUpgradeRepository>().GetAllRewardCollectionsUpgrades().Any());

            // One purchase after another, each from the item panel's confirmation; the shop's chest view sets its chest to level 1.
            shop.BuyItem(container.Resolve<SwordRepository>().GetSwordById(102));
            // Each buy waits for its signal before the next, so the purchases reach the server one
            // at a time.
            Until(() => bought.Count == 1);
            var chest = container.Resolve<RewardCollectionRepository>().GetRewardCollectionWithId(1301);
            chest.Level = 1;
            shop.BuyItem(chest);
            Until(() => bought.Count == 2);
            shop.BuyItem(container.Resolve<RewardCollectionUpgradeRepository>().GetAllRewardCollectionsUpgrades().First(u => u.Level == 2));
            // The spray paint raises neither watched signal, so the test waits for the player's
            // level-2 spray count instead.
            Until(() => container.Resolve<PlayerController>().GetSprayPaints(2) == 1);

            Assert.Equal(new[] { "Frost Sword", "Wooden Chest" }, bought);
            // Three prices off the start state's 1000 credits leave 300; the spray paint's 150
            // matches the spray test below, where 200 credits become 50.
            Assert.Equal(1000 - 250 - 300 - 150, container.Resolve<PlayerController>().GetCredits());
            ShowAll(rewards);
            // The overlay shows the rewards in purchase order.
            Assert.Equal(new[] { "sword 102", "chest 1301 level 1", "spray level 2" }, shown);
            Assert.False(Loaded("RewardOverlay"));
        }

        // The shop's scene: its chest and spray paint prefabs holding their art by level, the free sword's carousel its hidden
        // claim page and four cells (a sword image each, stacked one cell apart) that its reel moves.
        private static GameObject OpenShop(DiContainer container) => OpenApp<ShopAppInstaller>(container, container.Resolve<AllSeldeTra>().ShopApp, installer =>
        {
            Set(Get<ShopChestView>(installer, "_shopChestItem"), "_chestPrefabs", new[] { Child(null, "Chest") });
            Set(Get<ShopSprayView>(installer, "_shopSprayItem"), "_spraySprites", new Sprite[2]);
            Set(Get<ShopSprayView>(installer, "_shopSprayItem"), "_inkSprites", new Sprite[2]);
            var carousel = Get<ShopRandomSwordCarousel>(installer, "_randomSwordCarousel");
            Get<GameObject>(carousel, "_ClaimPage").SetActive(false);
            // Four 100×100 cells with y at 150 - 100·i: 150, 50, -50 and -150, each one cell below
            // the last.
            Set(carousel, "_children", Enumerable.Range(0, 4).Select(i =>
            {
                var cell = (RectTransform)Make<LorviVoSlotMachineItem>(carousel.transform).transform;
                cell.gameObject.AddComponent<RawImage>();
                cell.sizeDelta = new Vector2(100, 100);
                cell.anchoredPosition = new Vector2(0, 150 - 100 * i);
                return cell;
            }).ToList());
        });

        [Fact]
        public void Shop_ASprayPaintIsBoughtFromItsTile_AndRefusedWithoutEnoughCredits()
        {
            // 200 credits buy one spray paint at 150 and leave 50, less than a second one costs.
            _server.Content["start_state"]["credits"] = 200;
            var container = SignedIn(_server, NewUser("sprayer"));
            // The server's own record of the player, checked alongside the client's
            // PlayerController.
            var me = _server.Player(container.Resolve<BackendService>().AuthToken).Me;
            var player = container.Resolve<PlayerController>();
            Until(() => container.Resolve<RewardCollectionUpgradeRepository>().GetAllRewardCollectionsUpgrades().Any());

            var scene = OpenShop(container);
            var panel = scene.GetComponentInChildren<ItemPanel>();
            var confirm = Get<Button>(panel, "_confirmButton");
            // The confirm button gets its listener here; Button.OnPointerClick invokes onClick
            // only while the button is active and interactable.
            confirm.onClick.AddListener(() => panel.ConfirmPurchase(true));
            // The tile whose spray view holds spray 1401.
            var silver = scene.GetComponentsInChildren<ShopItemView>().Single(item => item.GetComponentInChildren<ShopSprayView>()?.Spray.Id == 1401);

            // A click on the tile opens the item panel for it.
            silver.OnPointerClick(null);
            confirm.OnPointerClick(new PointerEventData(null));
            Until(() => player.GetSprayPaints(2) == 1 && player.GetCredits() == 50);
            Assert.Equal(1, me.upgrades.Single(u => u.level == 2).amount);
            Assert.Equal(50, me.credits);

            // 50 credits are not enough for another: the panel's confirm button does nothing.
            silver.OnPointerClick(null);
            // With 50 credits left, the panel has made its confirm button non-interactable.
            Assert.False(confirm.interactable);
            // Since the button is not interactable, this click runs no listener, and no purchase
            // is sent.
            confirm.OnPointerClick(new PointerEventData(null));
            // The condition never holds, so exactly 20 frames run before the server's record is
            // checked.
            Until(() => false, 20); // time enough for a request to be answered
            Assert.Equal(1, me.upgrades.Single(u => u.level == 2).amount);
            Assert.Equal(50, me.credits);
        }

        [Fact]
        public void Shop_TheFreeSwordTile_AfterItsAd_GivesOneOfTheFourAdSwords()
        {
            var container = SignedIn(_server, NewUser("lucky"));
            var me = _server.Player(container.Resolve<BackendService>().AuthToken).Me;
            // Waits for sword 107, one of the four the carousel can give, and for the upgrades the
            // shop scene reads.
            Until(() => container.Resolve<SwordRepository>().GetSwordById(107) != null
                && container.Resolve<RewardCollectionUpgradeRepository>().GetAllRewardCollectionsUpgrades().Any());
            var scene = OpenShop(container);

            // The tile's button plays an ad; after it the carousel spins, and its claim button takes the sword it stops on.
            scene.GetComponentInChildren<ShopRandomSword>().OnFreeSwordClick();
            // The carousel found in the shop scene; its claim page shows once the ad is over.
            var carousel = In<ShopRandomSwordCarousel>(scene);
            Until(() => Get<GameObject>(carousel, "_ClaimPage").activeSelf);
            carousel.OnClaimSword();
            // The start state holds one sword, so a second means the pick was granted.
            Until(() => me.swords.Count == 2);
            Assert.Contains(me.swords.Last().id, new uint[] { 103, 104, 105, 107 });
            // After the claim a cooldown is running, which keeps the tile's button back until time
            // passes.
            Assert.True(container.Resolve<CooldownController>().GetDuration(2) > 0);

            // A day later the tile's button is back; a second ad's claim button takes one pick, granted once.
            EngineHost.Tick(86400);
            var tile = scene.GetComponentInChildren<ShopRandomSword>();
            Until(() => Get<Button>(tile, "_button").gameObject.activeSelf);
            tile.OnFreeSwordClick();
            Until(() => Get<GameObject>(carousel, "_ClaimPage").activeSelf);
            var claim = Get<Button>(carousel, "_claimButton");
            Assert.True(claim.interactable);
            // The claim goes through the Button, so it fires only while claim is interactable.
            claim.onClick.AddListener(carousel.OnClaimSword);
            claim.OnPointerClick(new PointerEventData(null));
            // Waits for the swords' total xp to pass 2, then 20 more frames so a second grant
            // would show; exactly 3 means one.
            Until(() => me.swords.Sum(s => s.xp) > 2);
            Until(() => false, 20); // time enough for another request to be answered
            Assert.Equal(3, me.swords.Sum(s => s.xp));
        }

        [Fact]
        public void Overlay_AtStart_QueuesHeldChestsAndBankedSwords_AnUpgradedChestsRewardsComeFirst_ThenItCloses()
        {
            var container = SignedIn(_server, NewUser("opener"));
            var backend = container.Resolve<BackendService>();
            // Both purchases are settled before the restart, so the server holds a level-1 chest
            // and a spray paint.
            Settle(backend.BuyRewardCollection(1301, 1));
            Settle(backend.BuyRewardCollectionUpgrade(1401));
            var me = _server.Player(backend.AuthToken).Me;
            // The player's only sword gets a command on the server side, which makes it a banked
            // sword at the next start.
            me.swords.Single().cmd = "sword-external-unlock";

            // The next start: the held chest and the sword banked outside the app are queued, and the overlay scene opens.
            container = App.Start(_server);
            var rewards = container.Resolve<RewardController>();
            var shown = Shown(rewards);
            // Shown is attached before sign-in, so rewards queued as the session starts are
            // recorded.
            SignedIn(_server, container: container);
            Until(() => Loaded("RewardOverlay"));
            Assert.True(rewards.TriggerNextReward());
            Assert.Equal(new[] { "chest 1301 level 1" }, shown);

            // The chest page's spray paint button: the chest opens at level 2, and what it gives is shown before the banked sword.
            var chest = new GalnoRex.EventsResponseVO.Event.RewardCollectionData { rewardCollectionId = 1301, level = 1, amount = 1 };
            // Upgrading the held chest spends it on the server, which the next line checks.
            Settle(rewards.UpgradeChest(chest));
            Assert.Empty(me.rewardCollections.Where(c => c.amount > 0));
            ShowAll(rewards);
            // The upgraded chest's credits and sword are shown after its chest page and before the
            // banked sword queued at start.
            Assert.Equal(new[] { "chest 1301 level 1", "credits 50", "sword 102", "banked sword 101 sword-external-unlock" }, shown);
            Assert.False(Loaded("RewardOverlay"));
        }

        [Fact]
        public void Overlay_ABoughtSprayPaintsPage_ShowsItsModel_ThenTheNextRewardsPage()
        {
            var container = SignedIn(_server, NewUser("painted"));
            var backend = container.Resolve<BackendService>();
            var shown = Shown(container.Resolve<RewardController>());
            // Two rewards are queued: the bought spray paint, then 200 credits from an ad.
            Settle(backend.BuyRewardCollectionUpgrade(1401));
            Settle(backend.GetCreditsFromAd(200));
            Until(() => Loaded("RewardOverlay"));

            // The overlay scene with its views and their parts, the reward views from the rewards installer's prefabs.
            RewardViews("_spraypaintRewardView", "_creditsRewardView");
            var page = Get<RewardPageView>(Get<RewardMainView>(OverlayViews(), "_mainView"), "_rewardPageView");
            var spray = In<SpraypaintRewardView>(page.gameObject);
            // The spray paint view holds one model under its root, and its amount reads "x1".
            Assert.Equal(1, Get<Transform>(spray, "_spraypaintRoot").childCount);
            Assert.Equal("x1", Get<TMP_Text>(spray, "_amountText").text);

            // The page's skip button, then its item animation played to the end: the next reward's page.
            void Collect()
            {
                Get<Button>(page, "_skipButton").onClick.Invoke();
                // Normalized time 1 puts the item animation at its end at once, so the page moves
                // on without waiting out the clip.
                Get<Animator>(page, "_itemAnimator").Play("Base Layer.ItemObtained", 0, 1f);
            }
            Collect();
            // A second entry means the credits reward has been triggered on the same page.
            Until(() => shown.Count == 2);
            Assert.Equal("200", Get<TMP_Text>(In<CreditsRewardView>(page.gameObject), "_amountText").text);
            Collect();
            Until(() => !Loaded("RewardOverlay"));
            Assert.Equal(new[] { "spray level 2", "credits 200" }, shown);
            Assert.False(Loaded("RewardOverlay"));
        }

        [Fact]
        public void Overlay_ABankedSword_IsShownAtTheNextStart_AndOnlyOnce()
        {
            var container = SignedIn(_server, NewUser("banked"));
            // The command set on the server is "episode-identify" this time, and it is what the
            // banked-sword entry records.
            _server.Player(container.Resolve<BackendService>().AuthToken).Me.swords.Single().cmd = "episode-identify";

            container = App.Start(_server);
            var rewards = container.Resolve<RewardController>();
            var shown = Shown(rewards);
            SignedIn(_server, container: container);
            // The banked sword is the only reward queued at this start.
            ShowAll(rewards);
            Assert.Equal(new[] { "banked sword 101 episode-identify" }, shown);

            // The next start: the server still names the sword's command, and it is not queued again.
            container = App.Start(_server);
            rewards = container.Resolve<RewardController>();
            shown = Shown(rewards);
            SignedIn(_server, container: container);
            // The first call returns false: nothing was queued at this start.
            Assert.False(rewards.TriggerNextReward());
            Assert.Empty(shown);
        }

        [Fact]
        public void Overlay_UnloadedByARefresh_LoadsAgainForTheNextReward()
        {
            var container = SignedIn(_server, NewUser("again"));
            var rewards = container.Resolve<RewardController>();
            var shown = Shown(rewards);
            var backend = container.Resolve<BackendService>();
            Settle(backend.BuySword(102));
            Until(() => Loaded("RewardOverlay"));

            // A refresh (a long pause, a new language) loads Main alone, then the start app.
            var loggedIn = false;
            // Refresh keeps this container, so its LoggedInSignal and RewardController outlast the
            // refresh.
            container.Resolve<LoggedInSignal>().Event += () => loggedIn = true;
            container.Resolve<AppController>().Refresh();
            // Waits for both the new sign-in and the start app's scene, after which the overlay is
            // no longer loaded.
            Until(() => loggedIn && Loaded(container.Resolve<AppSettings>().StartQuavaVio.AppScene));
            Assert.False(Loaded("RewardOverlay"));
            // A second purchase loads the overlay again.
            Settle(backend.BuySword(102));
            Until(() => Loaded("RewardOverlay"));
            Assert.True(Loaded("RewardOverlay"));
            ShowAll(rewards);
            // Both purchases are shown once the overlay is drained.
            Assert.Equal(new[] { "sword 102", "sword 102" }, shown);
        }

        [Fact]
        public void ChestPage_AfterAChestUpgradedWithAnAd_TheNextChestIsOpenedOnce_AndAHeldSprayPaintUpgradesTheNext()
        {
            var container = SignedIn(_server, NewUser("twice"));
            var backend = container.Resolve<BackendService>();
            Settle(backend.BuyRewardCollection(1301, 1));
            // Two chests are held, one for each Show below.
            Settle(backend.BuyRewardCollection(1301, 1));
            var errors = 0;
            // Every backend error is counted; the test expects none.
            container.Resolve<BackendErrorSignal>().Event += (error, full, response) => errors++;
            // Waits until chest skin 1351 has loaded, for the chest views built below.
            Until(() => container.Resolve<RewardCollectionSkinRepository>().GetSkinWithId(1351) != null);
            // The overlay scene's chest page, and each chest and spray paint view from the rewards installer's prefabs, with
            // their parts; the chest's animator plays each state to its end at once.
            RewardViews("_spraypaintRewardView", "_chestRewardView");
            // The page is built on a new child, wired and injected by hand rather than from a
            // scene.
            var page = Child(null, "ChestPage").AddComponent<OpenChestPageView>();
            Wire(page, 0);
            container.Inject(page);
            var chests = container.Resolve<ChestRewardView.EventFactory>();
            // Shared across Show calls, so the animator states keep alternating from one chest to
            // the next.
            var frame = 0;
            // Builds a level-1 chest view for 1301 and shows it on the page. It runs choose to
            // press a page button, then each frame plays a chest state to its end until the page's
            // promise resolves.
            ChestRewardView Show(Action choose)
            {
                var data = new GalnoRex.EventsResponseVO.Event.RewardCollectionData { rewardCollectionId = 1301, level = 1, amount = 1 };
                var view = chests.Create(data);
                Wire(view, 0);
                Wire(Get<SoundGroup>(view, "_chestAppearSound"), 0);
                Wire(Get<SoundGroup>(view, "_chestUpgradeSound"), 0);
                var animator = Get<Animator>(view, "_chestAnimator");
                animator.gameObject.AddComponent<SoundAnimationEvent>();
                var particles = Get<ParticleSystem>(view, "_upgradeParticles").main;
                // A short, non-looping upgrade effect, so the particles finish quickly.
                particles.loop = false;
                particles.duration = 0.1f;
                var done = false;
                page.Show(view.gameObject, data).Done(() => done = true);
                choose();
                Until(() =>
                {
                    // Even frames play ChestOpens and odd ones ChestItemReveals: frames 0, 1, 2
                    // play opens, reveals, opens.
                    animator.Play(frame++ % 2 == 0 ? "Base Layer.ChestOpens" : "RevealLayer.ChestItemReveals", 0, 1f);
                    return done;
                });
                Assert.True(done);
                return view;
            }

            // The ad-upgraded chest holds its one item, not another made by the upgrade.
            var upgraded = Show(() => Get<Button>(page, "_adButton").onClick.Invoke());
            Assert.Equal(1, Get<Transform>(upgraded, "_rewardTransform").childCount);
            // The second held chest, opened with the plain open button.
            Show(() => Get<Button>(page, "_openButton").onClick.Invoke());

            // A held spray paint: the page offers it (its view beside the button), and the button spends it on the chest's upgrade.
            Settle(backend.BuyRewardCollection(1301, 1));
            // A spray paint to hold, so the next chest's page shows its spray paint button.
            Settle(backend.BuyRewardCollectionUpgrade(1401));
            Show(() =>
            {
                Assert.True(Get<Button>(page, "_spraypaintButton").gameObject.activeSelf);
                Get<Button>(page, "_spraypaintButton").onClick.Invoke();
            });
            // Up to 30 frames for any backend error to arrive; the wait is expected to run out.
            Until(() => errors > 0, 30);
            Assert.Equal(0, errors);
            Assert.Empty(_server.Player(backend.AuthToken).Me.rewardCollections.Where(c => c.amount > 0));
            // The held level-2 spray paint was spent: none are left on the server.
            Assert.Equal(0, _server.Player(backend.AuthToken).Me.upgrades.Single(u => u.level == 2).amount);
        }

        [Fact]
        public void DailyReward_Taken_ShowsItsReward_AndTheStartWaitsUntilTheOverlayCloses()
        {
            var container = SignedIn(_server, NewUser("daily"));
            var player = container.Resolve<PlayerController>();
            var rewards = container.Resolve<RewardController>();
            var shown = Shown(rewards);
            var dailyReward = container.Resolve<DailyRewardRepository>();
            // Waits until the player's daily reward has loaded.
            Until(() => dailyReward.GetDailyReward(player.GetDailyRewardId()) != null);

            // The claimed wobble's slot: a character.
            var slot = dailyReward.GetDailyReward(player.GetDailyRewardId()).Slots.Single(s => s.slotNumber == 7);
            // Claiming it settles before eligibility is checked; afterwards the player is no
            // longer eligible.
            Settle(rewards.GetDailyReward(slot, player.GetDailyRewardId()));
            Assert.False(player.IsEligibleForDailyReward());
            var closed = false;
            // The wait is registered before the rewards are drained; closed is already true once
            // ShowAll returns.
            rewards.WaitUntilOverlayIsClosed().Done(() => closed = true);
            ShowAll(rewards);
            Assert.True(closed);
            // The slot's character arrives as a content item, whose entry begins with its type.
            Assert.Equal(new[] { "character 202" }, shown);
        }

        // The reward overlay's scene as it holds its views, built in it once it has loaded: the installer's main view
        // showing each reward on its page group's pages, the sword page played by the installer's sword views.
        private static RewardOverlayInstaller OverlayViews()
        {
            var name = Resources.Load<AppSettings>("AppSettings").RewardScene;
            Until(() => Loaded(name));
            var installer = Make<RewardOverlayInstaller>();
            var main = Get<RewardMainView>(installer, "_mainView");
            var swordView = Get<SwordAnimationsMainView>(installer, "_swordAnimationsMainView");
            // The test reads this CanvasGroup's alpha to see the sword page played in.
            swordView.gameObject.AddComponent<CanvasGroup>();
            Wire(swordView, 1);
            // The main view's sword page becomes the installer's sword animations controller.
            Set(main, "_swordPageView", Get<SwordAnimationsController>(installer, "_swordAnimationsMainController"));
            foreach (var page in new[] { "_rewardPage", "_swordPage", "_chestPage" })
                Get<Page>(main, page).transform.SetParent(Get<PageGroup>(main, "_rewardsPageGroup").transform, false);
            // In the reward scene, the installer is destroyed with it when the overlay unloads.
            SceneManager.MoveGameObjectToScene(installer.gameObject, SceneManager.GetSceneByName(name));
            RunScene(installer);
            return installer;
        }

        [Fact]
        public void SwordPage_AnOwnedSwordBoughtAcrossAWholeLevel_ShowsTheLevelUp_AlsoAfterAnAppLaunchUnloadedAnEarlierPage()
        {
            // The start sword is one xp short of level 2.
            _server.Content["start_state"]["swords"][0]["xp"] = 4;
            var container = SignedIn(_server, NewUser("leveller"));
            var backend = container.Resolve<BackendService>();
            var levelled = new List<uint>();
            // Records each levelled sword's id; only sword 101 is expected.
            container.Resolve<SwordLevelledUpSignal>().Event += sword => levelled.Add(sword.Id);

            // A new sword's page plays; an app launch unloads the overlay before it ends.
            Settle(backend.BuySword(102));
            var first = Get<SwordAnimationsMainView>(OverlayViews(), "_swordAnimationsMainView");
            // Alpha 1 shows the first sword's page has faded in before the launch.
            Until(() => first.GetComponent<CanvasGroup>().alpha == 1f);
            // Launching the shop app unloads the overlay with the first page still playing.
            container.Resolve<LaunchAppCommand>().Execute(container.Resolve<AllSeldeTra>().ShopApp, null);
            Until(() => !Loaded("RewardOverlay"));

            // 101 is the start sword, the one left one xp short of level 2.
            Settle(backend.BuySword(101));
            var page = Get<SwordAnimationsMainView>(OverlayViews(), "_swordAnimationsMainView");
            // Up to 2000 frames, since the level-up comes only after the sword page plays.
            Until(() => levelled.Any(), 2000);
            Assert.Equal(new[] { 101u }, levelled);
            // The new page's level text shows level 2, although an app launch had unloaded the
            // earlier page.
            Assert.Equal("2", Get<TextMeshProUGUI>(page, "_level").text);
        }
    }
}
