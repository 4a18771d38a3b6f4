using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using Common.Content;
using Common.Repositories;
using Common.Signals;
using Common.User;
using GalnoRex;
using SeldeTra.Achievements;
using SeldeTra.BigBroccoliBashApp;
using SeldeTra.EpisodeListenerApp;
using SeldeTra.History;
using SeldeTra.Stubs.GameServer;
using SeldeTra.TrophiesApp;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Zenject;
using static SeldeTra.Tests.App;
using static SeldeTra.Tests.SceneParts;

namespace SeldeTra.Tests.Apps
{
    public class TrophiesMinigameTests : IDisposable
    {
        private readonly GameServer _server = new GameServer(0);

        public TrophiesMinigameTests()
        {
            NewDevice();
            _server.Start();
        }

        public void Dispose()
        {
            Stop();
            _server.Dispose();
        }

        // The minigame launched as the launchpad does, its scene holding the parts: one object per part of the game's own
        // types (the controller's parts shared by the fields that name them), blank objects, components and assets for the
        // rest; injected from the ProjectContext (the scene has no installer), then shown. Unless holds puts in the tree's
        // items and pool, the tree's spawning logs errors: only the start screen's, game over's and claim's paths are used.
        private static LorviVoMinigameController Minigame(DiContainer container, Action<LorviVoMinigameController> holds = null)
        {
            var app = container.Resolve<AllSeldeTra>().CommunityChallengeApp;
            container.Resolve<LaunchAppCommand>().Execute(app, null);
            Until(() => Loaded(app.AppScene));
            var root = new GameObject("CommunityChallengeApp");
            root.SetActive(false);
            var parts = new Dictionary<Type, object>();
            var controller = (LorviVoMinigameController)Part(typeof(LorviVoMinigameController), root, parts);
            Set(parts[typeof(LorviVoTiers)], "_tiers", new List<LorviVoTier> { new LorviVoTier() });
            // The start screen's pay button, with its label, in its wait state.
            var begin = (LorviVoBeginView)parts[typeof(LorviVoBeginView)];
            var pay = Child(Get<GameObject>(begin, "_delayedContinue"), "Pay").AddComponent<Button>();
            Child(pay.gameObject, "Label").AddComponent<TextMeshProUGUI>();
            Set(begin, "_payButtons", new[] { pay });
            holds?.Invoke(controller);
            foreach (var mb in root.GetComponentsInChildren<MonoBehaviour>(true)) container.Inject(mb);
            root.SetActive(true);
            EngineHost.Tick();
            return controller;
        }

        private static object Part(Type type, GameObject root, Dictionary<Type, object> parts)
        {
            if (parts.TryGetValue(type, out var part)) return part;
            if (type == typeof(TMP_Text)) type = typeof(TextMeshProUGUI);
            var go = Child(root, type.Name);
            part = typeof(ScriptableObject).IsAssignableFrom(type) ? ScriptableObject.CreateInstance(type)
                : type == typeof(GameObject) ? go : (object)(go.GetComponent(type) ?? go.AddComponent(type));
            if (type.Assembly != typeof(LorviVoMinigameController).Assembly) return part;
            if (type == typeof(LorviVoMinigameController) || part is LorviVoTiers
                || typeof(LorviVoMinigameController).GetFields(BindingFlags.NonPublic | BindingFlags.Instance).Any(f => f.FieldType == type)) parts[type] = part;
            for (var t = type; t.Assembly == type.Assembly; t = t.BaseType)
            {
                foreach (var field in t.GetFields(BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly))
                {
                    var ft = field.FieldType;
                    if (field.GetCustomAttribute<SerializeField>() == null || field.GetValue(part) != null || ft == typeof(string) || ft.IsValueType) continue;
                    field.SetValue(part, ft.IsArray ? Array.CreateInstance(ft.GetElementType(), 0)
                        : typeof(Component).IsAssignableFrom(ft) || typeof(ScriptableObject).IsAssignableFrom(ft) || ft == typeof(GameObject) ? Part(ft, root, parts)
                        : typeof(UnityEngine.Object).IsAssignableFrom(ft) ? null : Activator.CreateInstance(ft));
                }
            }
            return part;
        }

        // What the scene holds for the tree: a tier of a minute, pieces two units apart, a trunk three units wide, level
        // swipes, and a pool of the tree's branch (a circle of half a unit) and the combo's number.
        private static void Tree(LorviVoMinigameController controller)
        {
            var manager = controller.ObjectManager;
            Set(Get<List<LorviVoTier>>(Get<LorviVoTiers>(manager, "_tiers"), "_tiers").Single(), "_duration", 60);
            Set(manager, "_verticalDistance", new AnimationCurve(new Keyframe(0f, 2f)));
            Set(controller.Swipe, "_trunkTopLeft", new Vector2(-1.5f, 20f));
            Set(controller.Swipe, "_trunkBotRight", new Vector2(1.5f, -5f));
            var prefabs = Child(null, "Prefabs");
            prefabs.SetActive(false);
            var branch = Child(prefabs, "Branch");
            branch.AddComponent<LorviVoObject>();
            branch.AddComponent<CircleCollider2D>().radius = 0.5f;
            Set(Get<LorviVoItem>(manager, "_branchItem"), "_prefab", branch);
            var number = Child(prefabs, "ComboNumber");
            Child(number, "Text").AddComponent<TextMeshPro>();
            Child(controller.gameObject, "Pool").AddComponent<CalvaVan.Utils.ObjectPool>().Pools.AddRange(new[] { branch, number }.Select(p => new Pool { Prefab = p, PreloadAmount = 3 }));
        }

        // A scene's toast: a shower of the given type over a NotificationController with its panel and text.
        private static TMP_Text Toast<T>(DiContainer container) where T : MonoBehaviour
        {
            var holder = new GameObject("Toast");
            UnityEngine.Object.DontDestroyOnLoad(holder);
            var notifications = holder.AddComponent<NotificationController>();
            var text = new GameObject("Text").AddComponent<TextMeshProUGUI>();
            Set(notifications, "_panel", new GameObject("Panel"));
            Set(notifications, "_text", text);
            var shower = holder.AddComponent<T>();
            Set(shower, "_notificationController", notifications);
            container.Inject(shower);
            return text;
        }

        [Fact]
        public void OwningThreeSwords_UnlocksTheCollectorTrophy_OnTheServer_AndShowsItsToast()
        {
            var container = SignedIn(_server, NewUser("collector"));
            var backend = container.Resolve<BackendService>();
            var toast = Toast<TrophyMessageShower>(container);
            var completed = new List<uint>();
            container.Resolve<TrophyCompleteSignal>().Event += trophy => completed.Add(trophy.Id);

            // Two swords (the start's and one bought) of the three: still running.
            Settle(backend.BuySword(102));
            Until(() => completed.Count > 0, 20);
            Assert.Empty(completed);

            // A chest at level 3 holds the third sword, also the last fire sword out: the Fire Fan trophy comes too.
            Settle(backend.BuyRewardCollection(1301, 3));
            Settle(backend.RewardCollectionOpen(1301, 3, null));
            Until(() => completed.Count == 2);
            Assert.Equal(new[] { 901u, 904u }, completed.OrderBy(id => id));
            Assert.Equal(new[] { 901u, 904u }, _server.Player(backend.AuthToken).Me.trophies.OrderBy(id => id));
            Assert.True(container.Resolve<PlayerController>().IsTrophyUnlocked(901));
            Assert.StartsWith("Trophy Complete!\n", toast.text);
        }

        [Fact]
        public void HearingAnEpisode_UnlocksItsAchievement_OnceWithItsSword()
        {
            var container = SignedIn(_server, NewUser("listener"));
            var backend = container.Resolve<BackendService>();
            var toast = Toast<AchievementMessageShower>(container);
            var completed = 0;
            container.Resolve<AchievementCompleteSignal>().Event += achievement => completed++;
            var episode = container.Resolve<AcrEpisodeRepository>().GetEpisodeById(501);
            var detected = container.Resolve<EpisodeDetectedSignal.Trigger>();

            detected.Fire(episode);
            Until(() => completed > 0);
            var me = _server.Player(backend.AuthToken).Me;
            Assert.Contains(1001u, me.achievements);
            Assert.Contains(me.swords, s => s.id == 104);
            Assert.Equal("Achievement Complete!\nViewer", toast.text);

            // Heard again: no second unlock.
            detected.Fire(episode);
            Until(() => false, 20);
            Assert.Equal(1, completed);
        }
    
        [Fact]
        public void ARound_CountsInWithEveryReelStopped_PostsItsScore_ThenCoolsDown_AndCreditsShortenTheWait()
        {
            // The running event ends in a day and five and a half hours.
            _server.Content["community_game"][0]["endDate"] = DateTimeOffset.UtcNow.AddHours(29.5).ToString("o");
            var container = SignedIn(_server, NewUser("basher"));
            var backend = container.Resolve<BackendService>();
            var game = Minigame(container, controller =>
            {
                // What the scene holds for the intro: four power-ups in the tier, a reel of four cells for each.
                var tier = Get<List<LorviVoTier>>(Get<LorviVoTiers>(controller.ObjectManager, "_tiers"), "_tiers").Single();
                var machine = Get<LorviVoSlotMachine>(Get<LorviVoBeginView>(controller, "_beginView"), "_slotMachine");
                machine.gameObject.AddComponent<CanvasGroup>();
                Set(machine, "_contentFields", Enumerable.Range(0, 4).Select(i =>
                {
                    tier.PowerUps.Add(ScriptableObject.CreateInstance<LorviVoItem>());
                    var reel = Child(machine.gameObject, "Reel");
                    var column = reel.AddComponent<LorviVoSlotMachineColumn>();
                    Set(column, "_lock", Child(reel, "Lock"));
                    Set(column, "_children", Enumerable.Range(0, 4).Select(j =>
                    {
                        var cell = Child(reel, "Cell");
                        Set(cell.AddComponent<LorviVoSlotMachineItem>(), "_image", Child(cell, "Image").AddComponent<Image>());
                        return (RectTransform)cell.transform;
                    }).ToList());
                    return (RectTransform)reel.transform;
                }).ToArray());
            });
            Assert.Equal(0, game.GetTotalPlays());
            Assert.Equal(0, game.GetDuration());
            // The start screen with no wait yet, as the controller shows it: its hidden pay button is priced.
            var begin = Get<LorviVoBeginView>(game, "_beginView");
            begin.Restart();
            Assert.Equal("Shorten for 200 credits", Get<Button[]>(begin, "_payButtons").Single().GetComponentInChildren<TMP_Text>(true).text);
            // Below two days the event's time left is given in whole hours.
            Assert.Equal("Unlocks in 29 hours", Get<TextMeshProUGUI>(begin, "_durationText").text);

            // Play: the intro counts up to the player's level, 1, and that count stops all four reels.
            begin.OnPlay();
            var reels = Get<RectTransform[]>(Get<LorviVoSlotMachine>(begin, "_slotMachine"), "_contentFields")
                .Select(r => r.GetComponent<LorviVoSlotMachineColumn>()).ToList();
            Until(() => reels.All(r => Get<object>(r, "_state").ToString() != "Move"), 200);
            Assert.DoesNotContain("Move", reels.Select(r => Get<object>(r, "_state").ToString()));

            // The round ends (energy out) with 120 cut.
            game.Score.Add(120);
            game.GameOver.IsGameOver = true;
            Until(() => game.GetTotalPlays() == 1);
            var played = _server.Player(backend.AuthToken).Me.communityGames.Single();
            Assert.Equal((1101u, 1, 120), (played.id, played.plays, played.score));
            Assert.Equal(120, game.GetTotalScore());
            Assert.InRange(game.GetDuration(), 3500, 3600);

            // The wait is paid off with credits (the start screen's pay button): 200 the first time.
            var credits = container.Resolve<PlayerController>().GetCredits();
            game.ShortenWithCredits();
            Until(() => game.GetShortenAmount() == 1);
            Assert.Equal(credits - 200, container.Resolve<PlayerController>().GetCredits());
            Assert.True(game.GetDuration() < 3500);
        }

        [Fact]
        public void BeforeTheEvent_TheNoGamePageCountsDownToItsStart_ARoundEndedWhileItRunsIsPostedToIt_AndOnceItEndsItsRewardPageShows()
        {
            var start = DateTimeOffset.FromUnixTimeSeconds(DateTimeOffset.UtcNow.ToUnixTimeSeconds() + 6);
            var end = start.AddSeconds(3);
            _server.Content["community_game"][0]["startDate"] = start.ToString("o");
            _server.Content["community_game"][0]["endDate"] = end.ToString("o");
            var container = SignedIn(_server, NewUser("early"));
            var game = Minigame(container, controller =>
            {
                // The tree, and the reward ladder's credit and sword prefabs with their label and image.
                Tree(controller);
                var rewards = Get<LorviVoRewards>(controller, "_lorviVoRewards");
                Child(Get<GameObject>(rewards, "_creditRewardPrefab"), "Label").AddComponent<TextMeshProUGUI>();
                Child(Get<GameObject>(rewards, "_swordPrefab"), "Image").AddComponent<RawImage>();
            });
            var begin = Get<LorviVoBeginView>(game, "_beginView");
            begin.ShowWaitForGame();
            Assert.True(Get<GameObject>(begin, "_noGamePage").activeSelf);
            var seconds = game.GetSecondsTillNextGame();
            Assert.True(DateTimeOffset.UtcNow.AddSeconds(seconds) >= start, "the countdown ends before the event starts");

            // The event starts while the screen is open.
            while (DateTimeOffset.UtcNow <= start) Thread.Sleep(50);
            game.Score.Add(40);
            game.GameOver.IsGameOver = true;
            var me = _server.Player(container.Resolve<BackendService>().AuthToken).Me;
            Until(() => me.communityGames.Any());
            Assert.Equal(1101u, me.communityGames.Single().id);

            // Back on the start screen (game over's restart) while it runs; it ends with the screen open, and the next
            // restart shows its reward page.
            game.RestartGame();
            Until(() => game.GetTotalPlays() == 1);
            while (DateTimeOffset.UtcNow <= end) Thread.Sleep(50);
            game.RestartGame();
            Assert.True(Get<GameObject>(begin, "_rewardPage").activeSelf);
        }

        [Fact]
        public void AnEndedEvent_PlayedEnough_IsClaimedForItsRewards()
        {
            var container = SignedIn(_server, NewUser("claimer"));
            var backend = container.Resolve<BackendService>();
            // A round of the first event, played while it ran.
            Settle(backend.CommunityGameStart(1102, 60));
            var player = container.Resolve<PlayerController>();
            var credits = player.GetCredits();

            var game = Minigame(container);
            Assert.Equal(60, game.GetTotalScore(1102));
            game.ClaimReward();
            Until(() => player.GetCommunityGameOfId(1102) == null);
            Assert.Empty(_server.Player(backend.AuthToken).Me.communityGames);
            // One play: 30 credits; 60 points: a level 2 chest.
            Assert.Equal(credits + 30, player.GetCredits());
            Assert.Contains(_server.Player(backend.AuthToken).Me.rewardCollections, c => c.id == 1301 && c.level == 2);
        }

        [Fact]
        public void ASwipeAcrossASpawnedItem_CutsIt_AndTheRoundsScoreRises()
        {
            var container = SignedIn(_server, NewUser("cutter"));
            var game = Minigame(container, Tree);
            game.IsPlayable = true;
            var tree = Get<List<GameObject>>(game.ObjectManager, "_treeObjects");
            var item = tree.OrderBy(o => o.transform.position.y).First();

            // The finger drags fast across the trunk, passing just under the item.
            var camera = game.Camera;
            var y = item.transform.position.y - 0.6f;
            EngineHost.SetMouse(0, true, camera.WorldToScreenPoint(new Vector3(-2f, y, 0f)));
            EngineHost.Tick();
            EngineHost.SetMouse(0, true, camera.WorldToScreenPoint(new Vector3(2f, y, 0f)));
            EngineHost.Tick();
            EngineHost.SetMouse(0, false, camera.WorldToScreenPoint(new Vector3(2f, y, 0f)));
            Until(() => game.Score.CurrentScore > 0);
            Assert.Equal(1, game.Score.CurrentScore);
            Assert.DoesNotContain(item, tree);
        }
    }
}
