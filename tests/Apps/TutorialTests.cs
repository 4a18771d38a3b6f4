using System;
using System.Collections.Generic;
using System.Linq;
using Common.Repositories;
using Common.User;
using SeldeTra.History;
using SeldeTra.Stubs.GameServer;
using SeldeTra.Tutorial;
using Newtonsoft.Json.Linq;
using TMPro;
using UnityEngine;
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
    }
}
