/*
 * Runs the sword collection app against a local GameServer stub, showing that the list, the detail
 * view and the details command work with the player's swords, jobs and achievements. Each test
 * signs in a new user, waits for the repositories it needs to be loaded, and opens the app with
 * OpenApp. It then checks the views that are found in the scene and the signals the app raises.
 * Where the app reports back, the server's own player record is read to confirm it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CalvaVan.SeldeTra.SwordCollectionApp;
using Common.Repositories;
using Common.Signals;
using GalnoRex;
using SeldeTra.Achievements;
using SeldeTra.EpisodeListenerApp;
using SeldeTra.ForHireApp;
using SeldeTra.History;
using SeldeTra.Stubs.GameServer;
using TMPro;
using Xunit;
using static SeldeTra.Tests.App;
using static SeldeTra.Tests.SceneParts;

namespace SeldeTra.Tests.Apps
{
    /// <summary>
    /// xUnit makes a new instance for each test, so each one has its own server, disposed after
    /// Stop.
    /// </summary>
    public class SwordCollectionTests : IDisposable
    {
        private readonly GameServer _server = new GameServer(0);

        public SwordCollectionTests()
        {
            NewDevice();
            _server.Start();
        }

        public void Dispose()
        {
            Stop();
            _server.Dispose();
        }

        [Fact]
        public void SwordList_ListsThePlayersSwords_ARowOpensItsDetails_DoingTheTutorialJobsSwordTask()
        {
            var container = SignedIn(_server, NewUser("swords"));
            var jobs = container.Resolve<PlayerJobRepository>();
            // Both the tutorial job and sword 101 must be loaded before the job is started.
            Until(() => jobs.TutorialJob != null && container.Resolve<SwordRepository>().GetSwordById(101) != null);
            // The tutorial job is started, and settled, before the app opens, so viewing a sword
            // can count toward its task.
            Settle(container.Resolve<PlayerJobController>().StartJob(jobs.TutorialJob));
            var mySwordsViewed = 0;
            container.Resolve<MySwordsPageViewedSignal>().Event += () => mySwordsViewed++;
            var scene = OpenApp<SwordCollectionAppInstaller>(container, container.Resolve<AllSeldeTra>().SwordCollectionApp);

            // Single checks that the player has exactly one sword row.
            var row = scene.GetComponentsInChildren<SwordListItemView>().Single();
            Assert.Equal("Flame Sword", Get<TMP_Text>(row, "_swordName").text);
            // Opening the app raises the my-swords signal exactly once.
            Assert.Equal(1, mySwordsViewed);
            row.ShowDetailPage();
            Assert.Equal("Flame Sword description", Get<TMP_Text>(In<SwordDetailView>(scene), "_swordDescription").text);
            var me = _server.Player(container.Resolve<BackendService>().AuthToken).Me;
            // The server's active job number turns to 1 once the details page has been shown.
            Until(() => me.jobs.active.Single().nr == 1);
            Assert.Equal(1, me.jobs.active.Single().nr);
        }

        [Fact]
        public void ShowSwordDetailsCommand_OpensTheSwordsDetails_ListingTheAchievementsEarnedWithIt()
        {
            var container = SignedIn(_server, NewUser("earned"));
            var swords = container.Resolve<SwordRepository>();
            var episode = container.Resolve<AcrEpisodeRepository>();
            // The episode, sword 104 and the achievement list must all be loaded before the
            // episode is fired.
            Until(() => episode.GetEpisodeById(501) != null && swords.GetSwordById(104) != null && container.Resolve<AchievementRepository>().GetAllAchievements().Any());
            var completed = 0;
            container.Resolve<AchievementCompleteSignal>().Event += achievement => completed++;
            container.Resolve<EpisodeDetectedSignal.Trigger>().Fire(episode.GetEpisodeById(501));
            // Waits for the achievement from the detected episode, so the sword's details have one
            // to list.
            Until(() => completed > 0);
            var scene = OpenApp<SwordCollectionAppInstaller>(container, container.Resolve<AllSeldeTra>().SwordCollectionApp);
            var viewed = new List<uint>();
            container.Resolve<SwordDetailsViewedSignal>().Event += s => viewed.Add(s.Id);

            container.Resolve<ShowSwordDetailsCommand>().Execute(swords.GetSwordById(104));
            Until(() => viewed.Any());
            var details = In<SwordDetailView>(scene);
            // The details command raises the viewed signal once, for sword 104 only.
            Assert.Equal(new[] { 104u }, viewed);
            Assert.Equal("Vine Sword", Get<TMP_Text>(details, "_swordName").text);
            // Exactly one achievement item is listed for this sword.
            Assert.Single(details.GetComponentsInChildren<AchievementItemView>());
        }
    }
}
