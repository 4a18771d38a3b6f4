using System;
using System.Collections.Generic;
using System.Linq;
using CalvaVan.SeldeTra.SwordCollectionApp;
using CalvaVan.UI;
using Common.Repositories;
using Common.RewardOverlay.Installers;
using Common.User;
using Newtonsoft.Json.Linq;
using SeldeTra.ForHireApp;
using SeldeTra.History;
using SeldeTra.RewardsApp;
using SeldeTra.RewardsApp.RewardViews;
using SeldeTra.Stubs.GameServer;
using SeldeTra.Tutorial;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Zenject;
using static SeldeTra.Tests.App;
using static SeldeTra.Tests.SceneParts;

namespace SeldeTra.Tests.Apps
{
    public class TutorialTests : IDisposable
    {
        private readonly GameServer _server = new GameServer(0);
        private readonly List<string> _log = new List<string>();

        public TutorialTests()
        {
            _server.Start();
            NewDevice();
            Application.logMessageReceived += Logged;
        }

        public void Dispose()
        {
            Application.logMessageReceived -= Logged;
            Stop();
            _server.Dispose();
        }

        private void Logged(string message, string stack, LogType type) => _log.Add(message);

        // Launched as the launchpad does; the player dismisses the tutorial's dialogues on the character message view up
        // to the shop's, which is dismissed too.
        private string LaunchShop(DiContainer container)
        {
            _log.Clear();
            container.Resolve<LaunchAppCommand>().Execute(container.Resolve<AllSeldeTra>().ShopApp, null);
            string shown;
            while (!(shown = Dismiss()).StartsWith("Tutorial: shop_")) { }
            return shown;
        }

        private static int ShopStep(DiContainer container) =>
            container.Resolve<ProfileManager>().ReadFromProfile<TutorialProgressVO>("tutorialprogress.json")?.steps.GetValueOrDefault("ShopTutorialSequence") ?? 0;

        [Fact]
        public void ShopSequenceShowsItsFirstDialogueOnceAndKeepsItsProgressInTheProfile()
        {
            var container = SignedIn(_server, NewUser("tut"));
            Assert.EndsWith("Tutorial: shop_1", LaunchShop(container));
            Assert.Equal(1, ShopStep(container));

            // A restart signs in with the stored session: the sequence resumes at its second step.
            container = SignedIn(_server);
            Assert.EndsWith("Tutorial: shop_2", LaunchShop(container));
            Assert.DoesNotContain(_log, m => m.Contains("Tutorial: shop_1"));
        }

        [Fact]
        public void StepsDialoguesAreShownOneByOne_AndTheStepGoesOnOnlyOnceTheLastIsDismissed()
        {
            // The shop's first hint in two lines, the second by another character.
            ((JArray)_server.Content["game_event"].Single(e => (string)e["tag"] == "shop_1")["dialogues"])
                .Add(new JObject { ["characterId"] = 201, ["message"] = "Tutorial: shop_1, more" });
            var container = SignedIn(_server, NewUser("lines"));
            Until(() => container.Resolve<TutorialDialogueRepository>().GetDialogueForTag("shop_1").Any() && container.Resolve<CharacterRepository>().GetCharacterById(201) != null);
            container.Resolve<LaunchAppCommand>().Execute(container.Resolve<AllSeldeTra>().ShopApp, null);
            while (Get<TMP_Text>(Messages(), "_text").text != "Tutorial: shop_1") Dismiss();

            var view = Messages();
            Assert.Equal("The Narrator", Get<TMP_Text>(view, "_characterName").text);
            Dismiss();
            Assert.Equal(new[] { "Captain Vira", "Tutorial: shop_1, more" }, new[] { Get<TMP_Text>(view, "_characterName").text, Get<TMP_Text>(view, "_text").text });
            Assert.Equal(0, ShopStep(container));
            Dismiss();
            Assert.Equal(1, ShopStep(container));
            Assert.False(Loaded("CharacterMessage"));
        }

        // The launchpad's icon, as the player taps it, then the dialogues read and dismissed up to the one given.
        private static void Launch(DiContainer container, SeldeTraSettings app, string dialogue)
        {
            container.Resolve<LaunchAppCommand>().Execute(app, null);
            Read(dialogue);
        }

        private static void Read(string dialogue)
        {
            while (Dismiss() != "Tutorial: " + dialogue) { }
        }

        // The reward overlay's main view as its scene holds it, with the page that credits are shown on, and the credits
        // prefab's amount text.
        private static void RewardOverlayScene(DiContainer container)
        {
            var credits = Get<CreditsRewardView>(Resources.Load<RewardGlobalInstaller>("RewardGlobalInstaller"), "_creditsRewardView");
            Set(credits, "_amountText", credits.gameObject.AddComponent<TextMeshProUGUI>());
            var scene = Child(null, "RewardOverlay");
            scene.SetActive(false);
            var pages = Child(scene, "Pages").AddComponent<PageGroup>();
            var page = Child(pages.gameObject, "RewardPage").AddComponent<Page>();
            var pageView = page.gameObject.AddComponent<RewardPageView>();
            Set(pageView, "_itemAnimator", page.gameObject.AddComponent<Animator>());
            Set(pageView, "_container", Child(page.gameObject, "Container").transform);
            Set(pageView, "_skipButton", Child(page.gameObject, "Skip").AddComponent<Button>());
            var view = scene.AddComponent<RewardMainView>();
            Set(view, "_rewardsPageGroup", pages);
            Set(view, "_rewardPage", page);
            Set(view, "_rewardPageView", pageView);
            Set(view, "_bankedRewardView", Child(scene, "Banked").AddComponent<BankedRewardView>());
            container.Inject(pageView);
            container.Inject(view);
            scene.SetActive(true);
        }

        [Fact]
        public void Intro_GuidesANewPlayerThroughTheTutorialJobBetweenItsVideos_APlayerWhoCompletedTheJobGetsNone()
        {
            var intro = new[] { "Handheld.PlayFullScreenMovie: " + _server.BaseUrl + "uploads/video/tutorial_start.mp4" }
                .Concat(new[] { "homescreen_1", "jobs_myjobs_1", "home_button", "tutorial_1", "tutorial_2", "tutorial_3", "tutorial_4",
                    "tutorial_5", "tutorial_6" }.Select(tag => "Character 203: Tutorial: " + tag))
                .Concat(new[] { "Handheld.PlayFullScreenMovie: " + _server.BaseUrl + "uploads/video/tutorial_end.mp4" }).ToList();
            var container = SignedIn(_server, NewUser("intro"));
            var apps = container.Resolve<AllSeldeTra>();
            var jobs = container.Resolve<PlayerJobController>();

            // The start opens the home app: the intro video, then its dialogue.
            Read("homescreen_1");
            var job = container.Resolve<PlayerJobRepository>().TutorialJob;
            Launch(container, apps.ForHireApp, "jobs_myjobs_1");
            // The job row's start button.
            Settle(jobs.StartJob(job));
            Read("home_button");
            Launch(container, apps.LaunchApp, "tutorial_1");
            var swords = OpenApp<SwordCollectionAppInstaller>(container, apps.SwordCollectionApp);
            Read("tutorial_2");
            // The sword's row opens its details, which also does the job's task.
            swords.GetComponentsInChildren<SwordListItemView>().Single().ShowDetailPage();
            Read("tutorial_3");
            Until(() => jobs.GetJobState(job).nr == 1);
            Launch(container, apps.LaunchApp, "tutorial_4");
            Launch(container, apps.ForHireApp, "tutorial_5");
            // The job row's complete button; its rewards open the overlay, whose scene shows the first of them.
            Settle(jobs.CompleteJob(job));
            Until(() => Loaded("RewardOverlay"));
            RewardOverlayScene(container);
            Read("tutorial_6");
            Until(() => _log.Contains(intro.Last()));
            Assert.Equal(intro, _log.Where(intro.Contains));

            // A player whose tutorial job is completed (on another device) opens the same apps and gets none of it.
            ((JArray)_server.Content["start_state"]["jobs"]["completed"]).Add(job.Id);
            NewDevice();
            _log.Clear();
            container = SignedIn(_server, NewUser("veteran"));
            Until(() => Loaded(container.Resolve<AppController>().CurrentApp.AppScene));
            apps = container.Resolve<AllSeldeTra>();
            Launch(container, apps.LaunchApp, "homescreen_returned_1");
            Launch(container, apps.ForHireApp, "jobs_returned_1");
            Assert.DoesNotContain(_log, intro.Contains);
        }
    }
}
