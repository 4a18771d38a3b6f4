/*
 * Exercises the player's story jobs and adventure jobs end to end, against an in-process stub game
 * server that each test starts fresh on a new device. Every test signs a new user in, resolves
 * controllers and repositories from the returned container, and waits for the content it needs
 * before acting. Each test then checks the outcome twice: once in the client's controllers and
 * views, and once in the server's own record of the player (`Me`). UI tests build the scene parts
 * a view expects by hand, through the reflection helpers `Make`, `Get`, `Set` and `Child`, so that
 * no prefab is loaded.
 */
using System;
using System.Linq;
using Common.Content;
using Common.Repositories;
using Common.RewardOverlay.Installers;
using Common.Signals;
using Common.User;
using GalnoRex.Content;
using GalnoRex;
using Newtonsoft.Json.Linq;
using CalvaVan.SeldeTra.SwordCollectionApp;
using HomeOverlay;
using SeldeTra.ForHireApp;
using SeldeTra.History;
using SeldeTra.Stubs.GameServer;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using Zenject;
using static SeldeTra.Tests.App;
using static SeldeTra.Tests.SceneParts;

namespace SeldeTra.Tests.Apps
{
    public class JobsTests : IDisposable
    {
        /// <summary>
        /// One stub server per test instance: xUnit creates a new instance for each test, so no
        /// player state carries over between tests.
        /// </summary>
        private readonly GameServer _server = new GameServer(0);

        public JobsTests()
        {
            NewDevice();
            _server.Start();
        }

        public void Dispose()
        {
            // The app is stopped before the server is disposed, so the client's last calls still
            // have a server to reach.
            Stop();
            _server.Dispose();
        }

        [Fact]
        public void StoryJob_StartedAndItsTasksDoneAsThePlayerDoesThem_CompletesWithItsRewards()
        {
            var container = SignedIn(_server, NewUser("hire"));
            var jobs = container.Resolve<PlayerJobController>();
            var player = container.Resolve<PlayerController>();
            var me = _server.Player(container.Resolve<BackendService>().AuthToken).Me;
            var repository = container.Resolve<PlayerJobRepository>();
            // Both job 701 and map location 601 must be present before the job is fetched, since
            // starting it reads from both repositories.
            Until(() => repository.GetPlayerJobById(701) != null && container.Resolve<MapLocationRepository>().GetLocationById(601) != null);
            var job = repository.GetPlayerJobById(701);
            var updates = 0;
            // Counts every update signal from here on; the single update asserted at the end is
            // the one raised by completing the job.
            container.Resolve<PlayerJobsUpdatedSignal>().Event += () => updates++;

            // `Settle` blocks on the returned promise, so the server's active list is checked only
            // after the start has been acknowledged.
            Settle(jobs.StartJob(job));
            Assert.Equal(701u, me.jobs.active.Single().id);
            Assert.True(jobs.IsJobActive(job));
            Assert.Same(container.Resolve<AllSeldeTra>().SwordCollectionApp, jobs.GetActiveSeldeTraSettings());

            // Its task: viewing another sword does nothing; viewing the task's sword moves the job on.
            var swords = container.Resolve<SwordRepository>();
            container.Resolve<SwordDetailsViewedSignal.Trigger>().Fire(swords.GetSwordById(102));
            container.Resolve<SwordDetailsViewedSignal.Trigger>().Fire(swords.GetSwordById(101));
            // Progress is applied asynchronously, so the test waits for the client's step number
            // to reach 1 and only then requires the server's copy to agree.
            Until(() => jobs.GetJobState(job).nr == 1);
            Assert.Equal(1, me.jobs.active.Single().nr);
            // With its one task done and nr at 1, the job has no task left to hand out.
            Assert.Null(jobs.GetActiveTask());

            Settle(jobs.CompleteJob(job));
            Assert.Equal(new[] { 701u }, me.jobs.completed);
            Assert.True(jobs.IsJobCompleted(job) && !jobs.IsAnyJobActive());
            Assert.Equal(1, updates);
            // A new user holds 1000 credits, as the ad-shortening test shows, so 1100 here
            // includes the job's credit reward.
            Assert.Equal(1100, player.GetCredits());
            Assert.Contains(102u, me.swords.Select(s => s.id));
        }

        [Fact]
        public void StoryJob_ATaskCompleted_ShowsItsCharacterDialogues_ThenTheTopBarsJobNotification()
        {
            var container = SignedIn(_server, NewUser("told"));
            var repository = container.Resolve<PlayerJobRepository>();
            var overlay = container.Resolve<AppSettings>().OverlayScene;
            // The overlay scene must be loaded before the shower is moved into it;
            // `GetSceneByName` would otherwise find no scene.
            Until(() => repository.GetPlayerJobById(701) != null && Loaded(overlay));
            Settle(container.Resolve<PlayerJobController>().StartJob(repository.GetPlayerJobById(701)));

            // The shower as the overlay scene holds it, beside the top bar, whose inventory has a job info panel.
            var shower = Make<PlayerJobMessageShower>();
            SceneManager.MoveGameObjectToScene(shower.gameObject, SceneManager.GetSceneByName(overlay));
            // The shower's private top bar and its inventory are reached by field name, two levels
            // deep.
            var inventory = Get<TopBarInvertoryView>(Get<TopBarView>(shower, "_topBarView"), "_topBarInvertory");
            var jobInfo = Make<Inventory>(inventory.transform);
            Set(jobInfo, "_state", InventoryState.JobInfo);
            // The inventory's panels are replaced by the single job-info panel, so the
            // notification has exactly one panel to open.
            Set(inventory, "_panels", new[] { jobInfo });
            RunScene(shower);

            // The task's dialogue is read and dismissed before the notification shows.
            container.Resolve<SwordDetailsViewedSignal.Trigger>().Fire(container.Resolve<SwordRepository>().GetSwordById(101));
            // Each pass asserts the panel is still hidden and then dismisses one dialogue line.
            // The loop ends at the task's closing line; if that line never appears, `Dismiss`
            // keeps being called.
            string read;
            do
            {
                Assert.False(jobInfo.gameObject.activeSelf, "notified before the task's dialogue was dismissed");
                read = Dismiss();
            } while (read != "Well done: view the flame sword.");
            Until(() => jobInfo.gameObject.activeSelf);
            Assert.True(jobInfo.gameObject.activeSelf);
        }

        [Fact]
        public void StoryJob_AnotherChosen_StopsTheActiveOne_AndAJobWithOpenTasksIsNotCompleted()
        {
            var container = SignedIn(_server, NewUser("switch"));
            var jobs = container.Resolve<PlayerJobController>();
            var me = _server.Player(container.Resolve<BackendService>().AuthToken).Me;
            var repository = container.Resolve<PlayerJobRepository>();
            Until(() => repository.GetAllPlayerJobs().Count() == 3);
            Settle(jobs.StartJob(repository.GetPlayerJobById(701)));
            // Job 701's task is still open, so the completion request must fail, whether through
            // the client or the server.
            Assert.ThrowsAny<Exception>(() => Settle(jobs.CompleteJob(repository.GetPlayerJobById(701))));

            // What the job row does when the player confirms the stop overlay.
            Settle(jobs.StopAllActiveJobs().Then(() => jobs.StartJob(repository.GetPlayerJobById(702))));
            Assert.Equal(702u, me.jobs.active.Single().id);
            Assert.Equal(702u, jobs.GetActiveJob().Id);
            Assert.Equal(JobVO.JobTaskType.explore_map_location, jobs.GetActiveTask().type);
            // Job 701 was stopped, not completed, so the completed list stays empty.
            Assert.Empty(me.jobs.completed);
        }

        [Fact]
        public void JobBoard_ACompletedJobsRow_ShowsItsClaimedPageNotItsStartPage()
        {
            // A new player who has done job 701; its rewards left out (their views are prefabs the start holds blank).
            _server.Content["start_state"]["jobs"]["completed"] = new JArray(701);
            _server.Content["job"].First(j => (uint)j["id"] == 701)["rewards"] = new JArray();
            var container = SignedIn(_server, NewUser("done"));
            var repository = container.Resolve<PlayerJobRepository>();
            Until(() => repository.GetPlayerJobById(701) != null);
            var scene = OpenApp<ForHireInstaller>(container, container.Resolve<AllSeldeTra>().ForHireApp);

            // The row is made by the ForHireApp scene's own factory, so it is injected from that
            // scene's container rather than the test's container.
            var row = scene.GetComponent<SceneContext>().Container.Resolve<PlayerJobItemView.Factory>().Create(repository.GetPlayerJobById(701));
            // This condition never holds, so the call only lets frames pass, bounded by 60, before
            // the row's pages are read.
            Until(() => false, 60);
            Assert.True(Get<RectTransform>(row, "_collectedRect").gameObject.activeSelf);
            Assert.False(Get<RectTransform>(row, "_inactiveRect").gameObject.activeSelf);
        }

        [Fact]
        public void JobValidator_MarksAJobWhoseQuestGiverIsLockedInvalid()
        {
            var container = SignedIn(_server, NewUser("valid"));
            var repository = container.Resolve<PlayerJobRepository>();
            // The validator runs at app init, which may come before the content; it runs again after each completed job.
            Until(() => repository.GetAllPlayerJobs().Count() == 3 && container.Resolve<CharacterRepository>().GetAllCharacters().Any()
                && container.Resolve<SwordRepository>().GetAllSwords().Any() && container.Resolve<MapLocationRepository>().GetAllLocations().Any()
                && container.Resolve<MapLocationItemRepository>().GetAllLocationItems().Any() && container.Resolve<VlogRepository>().GetVlogs().Any()
                && container.Resolve<VideoRepository>().GetAllEpisodes().Any());
            // The run at init may have seen part of the content, and a mark is never taken back: the jobs as loaded.
            foreach (var job in repository.GetAllPlayerJobs()) job.IsValid = true;
            // Any completed-job signal reruns the validator; the id 0 passed here is not looked up
            // by the assertion that follows.
            container.Resolve<PlayerJobCompletedSignal.Trigger>().Fire(0);
            // Ordered by id, the first two jobs remain valid and the third is marked invalid,
            // because its quest giver is locked.
            Assert.Equal(new[] { true, true, false }, repository.GetAllPlayerJobs().OrderBy(j => j.Id).Select(j => j.IsValid));
        }

        [Fact]
        public void StoryPage_ListsTheStoryJobs_AndOneIsStartedFromItsRow()
        {
            var container = SignedIn(_server, NewUser("board"));
            var me = _server.Player(container.Resolve<BackendService>().AuthToken).Me;
            var jobs = container.Resolve<PlayerJobController>();
            var repository = container.Resolve<PlayerJobRepository>();
            Until(() => repository.GetAllPlayerJobs().Count() == 3 && container.Resolve<SwordRepository>().GetSwordById(101) != null);
            // The rows show their rewards through the reward views' prefabs, as those prefabs hold their parts.
            RewardViews("_creditsRewardView", "_swordRewardView", "_contentItemRewardView", "_chestRewardView", "_spraypaintRewardView");

            var scene = OpenApp<ForHireInstaller>(container, container.Resolve<AllSeldeTra>().ForHireApp, typeof(PlayerJobListView));
            Get<ForHireMainView>(scene.GetComponent<ForHireInstaller>(), "_mainView").ShowPlayerJobList();
            // Reads each row's title in the order the rows appear in the hierarchy, which is the
            // list's display order.
            Func<string[]> titles = () => scene.GetComponentsInChildren<PlayerJobItemView>().Select(r => Get<TMP_Text>(r, "_jobTitle").text).ToArray();
            Assert.Equal(new[] { "First Steps", "Treasure Hunt", "Movie Night" }, titles());

            // A job collected: the list is made again, the collected job last.
            Settle(jobs.StartJob(repository.GetPlayerJobById(701)));
            container.Resolve<SwordDetailsViewedSignal.Trigger>().Fire(container.Resolve<SwordRepository>().GetSwordById(101));
            Until(() => jobs.GetJobState(repository.GetPlayerJobById(701)).nr == 1);
            Settle(jobs.CompleteJob(repository.GetPlayerJobById(701)));
            // One engine tick lets the list rebuild itself after the completion, before the titles
            // are read again.
            EngineHost.Tick();
            Assert.Equal(new[] { "Treasure Hunt", "Movie Night", "First Steps" }, titles());

            // The row's start button: the row turns from its inactive page to its active one, at the top of the list.
            var row = scene.GetComponentsInChildren<PlayerJobItemView>()[0];
            Func<string, bool> shows = page => Get<RectTransform>(row, page).gameObject.activeSelf;
            Until(() => shows("_inactiveRect") && !shows("_activeRect"));
            row.SelectJob();
            Until(() => shows("_activeRect") && !shows("_inactiveRect"));
            Assert.Equal(702u, me.jobs.active.Single().id);
            Assert.True(shows("_activeRect"));
            // Once selected, the active row sits at sibling index 0.
            Assert.Equal(0, row.transform.GetSiblingIndex());
        }

        [Fact]
        public void ObjectiveButton_OpensTheAppOfTheActiveJobsStep()
        {
            var container = SignedIn(_server, NewUser("seeker"));
            var repository = container.Resolve<PlayerJobRepository>();
            // Job 702's active task is of the `explore_map_location` type (see the switching
            // test), which is why the button leads to the MapsApp scene.
            Until(() => repository.GetPlayerJobById(702) != null);
            Settle(container.Resolve<PlayerJobController>().StartJob(repository.GetPlayerJobById(702)));

            // The button as the home overlay's scene holds it, without a top bar.
            var button = new GameObject("ObjectiveSceneButton").AddComponent<ObjectiveSceneButton>();
            container.Inject(button);
            // The click handler is called with null event data; the assertion relies on it not
            // reading that data.
            button.OnPointerClick(null);
            Until(() => Loaded("MapsApp"));
            Assert.True(Loaded("MapsApp"));
        }

        // The job board as the ForHireApp scene holds it, with its adventure tab (blank art); returns the tab.
        private static TabButton Board(DiContainer container)
        {
            // The tab object is created with no parent, and the sprite, image and label fields are
            // filled before the board is injected.
            var tab = SceneParts.Child(null, "AdventureTab").AddComponent<TabButton>();
            SceneParts.Set(tab, "_image", tab.gameObject.AddComponent<Image>());
            SceneParts.Set(tab, "_labelText", SceneParts.Child(tab.gameObject, "Label").AddComponent<TextMeshProUGUI>());
            // A single 1×1 blank sprite serves all three tab states.
            var art = Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), Vector2.zero);
            foreach (var sprite in new[] { "_activeSprite", "_inactiveSprite", "_lockedSprite" }) SceneParts.Set(tab, sprite, art);
            var board = new GameObject("ForHireMainView").AddComponent<ForHireMainView>();
            SceneParts.Set(board, "_adventureJobButton", tab);
            container.Inject(board);
            // One tick lets the board run its start logic, so the tab's locked state reflects the
            // current sword count before it is returned.
            EngineHost.Tick();
            return tab;
        }

        [Fact]
        public void AdventureJob_OpenAtSixSwords_StartedWithTwo_TakesTheTimeTheirLevelsLeave_ThenCompletes()
        {
            var container = SignedIn(_server, NewUser("adventurer"));
            var backend = container.Resolve<BackendService>();
            var player = container.Resolve<PlayerController>();
            var me = _server.Player(backend.AuthToken).Me;
            var jobs = container.Resolve<AdventureJobController>();
            var repository = container.Resolve<AdventureJobRepository>();
            var swords = container.Resolve<SwordRepository>();
            Until(() => repository.GetAdventureJobById(801) != null && swords.GetSwordById(107) != null
                && Loaded(container.Resolve<AppSettings>().StartQuavaVio.AppScene));
            var tab = Board(container);
            Assert.True(tab.IsLocked);

            // Five more swords as play gives them: two from the shop, one for an ad, a level 3 chest's, a heard episode's.
            Settle(backend.BuySword(102));
            Settle(backend.BuySword(107));
            Settle(backend.GetSwordFromAd(105));
            Settle(backend.BuyRewardCollection(1301, 3));
            Settle(backend.RewardCollectionOpen(1301, 3, null));
            // At this point the user holds five swords: the starting sword 101 plus four new ones.
            // The tab unlocks only when the episode's sword brings the count to six.
            Assert.True(tab.IsLocked);
            Settle(backend.EpisodeIdentify(501));
            Until(() => !tab.IsLocked);
            Assert.False(tab.IsLocked);

            // Two level 1 swords: 5% off the 600 s each.
            var job = repository.GetAdventureJobById(801);
            Settle(jobs.StartJob(job, swords.GetSwordById(101), swords.GetSwordById(102)));
            // `timeGames` is the server's record of adventure jobs; the sword ids are kept in the
            // order they were passed.
            Assert.Equal(new[] { 101u, 102u }, me.timeGames.active.Single().swordIds);
            Assert.Equal(new[] { 101u, 102u }, jobs.GetJobState(job).swordIds);
            jobs.UpdateJobTimes();
            // Taking 5% of 600 for each sword gives 600 − 30 − 30 = 540 seconds. The range's lower
            // bound of 530 allows for the seconds that pass before `UpdateJobTimes` runs.
            Assert.InRange(job.TimeRemaining, 530, 540);

            // Not before its time; shortening with credits halves the wait for 200 credits.
            Assert.ThrowsAny<Exception>(() => Settle(jobs.CompleteJob(job)));
            Settle(jobs.ShortenJobWithCredit(job));
            // Halving the 540 seconds gives 270; 269 allows for rounding or the time already
            // elapsed.
            Assert.InRange(jobs.GetJobState(job).duration, 269, 270);

            // The server's clock is advanced past the shortened duration, so the completion
            // request is due.
            _server.Advance(TimeSpan.FromSeconds(270));
            Settle(jobs.CompleteJob(job));
            Assert.Equal(new[] { 801u }, me.timeGames.completed);
            Assert.True(jobs.IsJobCompleted(job) && !jobs.IsAnyJobActive());
            // The expression totals 275, and its −200 matches the shortening cost.
            Assert.Equal(1000 - 250 - 150 - 300 + 100 + 25 - 200 + 50, player.GetCredits());
        }

        [Fact]
        public void AdventureJob_ShortenedWithAnAd_ThenCancelled()
        {
            var container = SignedIn(_server, NewUser("quitter"));
            var me = _server.Player(container.Resolve<BackendService>().AuthToken).Me;
            var jobs = container.Resolve<AdventureJobController>();
            var repository = container.Resolve<AdventureJobRepository>();
            Until(() => repository.GetAdventureJobById(802) != null);
            var job = repository.GetAdventureJobById(802);
            // Six swords are requested for the job, but per the comment below only the start's
            // single level 1 sword contributes.
            Settle(jobs.StartJob(job, container.Resolve<SwordAppController>().GetAdventureJobSwords(job.Id, 6).ToArray()));
            jobs.UpdateJobTimes();

            // The start's level 1 sword takes 5% off the hour; an ad halves what is left.
            Settle(jobs.ShortenJobWithAd(job));
            // An hour is 3600 seconds; taking 5% off leaves 3420, and an ad halves that to 1710.
            Assert.InRange(jobs.GetJobState(job).duration, 1709, 1710);
            // The credits are unchanged at 1000, because shortening with an ad costs nothing.
            Assert.Equal(1000, container.Resolve<PlayerController>().GetCredits());

            Settle(jobs.StopAllActiveJobs());
            Assert.Empty(me.timeGames.active);
            Assert.False(jobs.IsAnyJobActive() || jobs.IsJobCompleted(job));
        }
    }
}
