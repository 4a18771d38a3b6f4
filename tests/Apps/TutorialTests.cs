using System;
using System.Collections.Generic;
using Common.User;
using SeldeTra.History;
using SeldeTra.Stubs.GameServer;
using SeldeTra.Tutorial;
using UnityEngine;
using Xunit;
using Zenject;
using static SeldeTra.Tests.App;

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

        // Launched as the launchpad does; the tutorial's dialogues are logged by the character message controller.
        private string LaunchShop(DiContainer container)
        {
            _log.Clear();
            container.Resolve<LaunchAppCommand>().Execute(container.Resolve<AllSeldeTra>().ShopApp, null);
            string shown = null;
            Until(() => (shown = _log.Find(m => m.StartsWith("Character ") && m.Contains("Tutorial: shop_"))) != null);
            return shown;
        }

        [Fact]
        public void ShopSequenceShowsItsFirstDialogueOnceAndKeepsItsProgressInTheProfile()
        {
            var container = SignedIn(_server, NewUser("tut"));
            Assert.EndsWith("Tutorial: shop_1", LaunchShop(container));
            var progress = container.Resolve<ProfileManager>().ReadFromProfile<TutorialProgressVO>("tutorialprogress.json");
            Assert.Equal(1, progress.steps["ShopTutorialSequence"]);

            // A restart signs in with the stored session: the sequence resumes at its second step.
            container = SignedIn(_server);
            Assert.EndsWith("Tutorial: shop_2", LaunchShop(container));
            Assert.DoesNotContain(_log, m => m.Contains("Tutorial: shop_1"));
        }
    }
}
