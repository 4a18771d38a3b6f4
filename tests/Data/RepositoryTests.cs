using System;
using System.Collections.Generic;
using System.Linq;
using Common.Content;
using Common.Repositories;
using Common.User;
using GalnoRex;
using GalnoRex.Content;
using GalnoRex.Signals;
using SeldeTra.Stubs.GameServer;
using UnityEngine;
using UnityToolbag;
using Xunit;
using Zenject;

namespace SeldeTra.Tests.Data
{
    public class RepositoryTests : IDisposable
    {
        // The project's LanguagePreference is not joined yet; the fallback language is what it picks on a fresh device.
        private class FallbackLanguage : ICurrentLanguage
        {
            public string CurrentLanguageCode => "en_US";
            public string CurrentLanguageCodeOrEmpty => "";
            public string PreferredLanguageCode => "en_US";
        }

        // The data-layer lines of the program's GlobalInstaller.
        private class DataInstaller : MonoInstaller
        {
            public override void InstallBindings()
            {
                Container.Install<GalnoRexSignalsInstaller>();
                Container.Bind<BackendSettings>().FromInstance(Resources.Load<BackendSettings>("BackendSettings"));
                Container.Bind<BackendService>().AsSingle();
                Container.Bind<ContentManager>().AsSingle();
                Container.Bind<ICurrentLanguage>().To<FallbackLanguage>().AsSingle();
                // Made here, before the repositories (installed first) start their fetches, whose answers it hands back.
                Container.Bind<Dispatcher>().FromInstance(new GameObject("[Dispatcher]").AddComponent<Dispatcher>());
                // SwordRepository keeps it for the shop picks only, which this test does not read.
                Container.Bind<PlayerController>().FromInstance(null);
            }
        }

        private readonly GameServer _server = new GameServer(0);
        private readonly DiContainer _container;

        public RepositoryTests()
        {
            EngineHost.Reset();
            ProjectContext.Reset();
            _server.Start();
            JsonUtility.FromJsonOverwrite("{\"_backendUrl\":\"" + _server.BaseUrl + "\"}", Resources.Load<BackendSettings>("BackendSettings"));
            _container = ProjectContext.Create(new MonoInstaller[] { new GameObject("GlobalInstaller").AddComponent<DataInstaller>() },
                new ScriptableObjectInstaller[] { Resources.Load<RepositoryInstaller>("RepositoryInstaller") }).Container;
        }

        public void Dispose()
        {
            ProjectContext.Reset();
            _server.Dispose();
        }

        // The ids of the server's items of a type, less those published later than now.
        private uint[] Published(string type) =>
            _server.Content[type].Where(i => i["publish_start"] == null || DateTimeOffset.Parse((string)i["publish_start"]) <= DateTimeOffset.UtcNow)
                .Select(i => (uint)i["id"]).OrderBy(id => id).ToArray();

        [Fact]
        public void Repositories_HoldTheServersPublishedItems()
        {
            var held = new Dictionary<string, Func<IEnumerable<uint>>>
            {
                ["sword"] = () => _container.Resolve<SwordRepository>().GetAllSwords().Select(x => x.Id),
                ["character"] = () => _container.Resolve<CharacterRepository>().GetAllCharacters().Select(x => x.Id),
                ["map_location"] = () => _container.Resolve<MapLocationRepository>().GetAllLocations().Select(x => x.Id),
                ["map_location_item"] = () => _container.Resolve<MapLocationItemRepository>().GetAllLocationItems().Select(x => x.Id),
                ["reward_collection"] = () => _container.Resolve<RewardCollectionRepository>().GetAllRewardCollections().Select(x => x.Id),
                ["reward_collection_upgrade"] = () => _container.Resolve<RewardCollectionUpgradeRepository>().GetAllRewardCollectionsUpgrades().Select(x => x.Id),
                ["reward_collection_skin"] = () => _container.Resolve<RewardCollectionSkinRepository>().GetAllSkins().Select(x => x.Id),
                ["job"] = () => _container.Resolve<PlayerJobRepository>().GetAllPlayerJobs().Select(x => x.Id),
                ["time_game"] = () => _container.Resolve<AdventureJobRepository>().GetAllAdventureJobs().Select(x => x.Id),
                ["story"] = () => _container.Resolve<VideoRepository>().GetAllEpisodes().Select(x => x.Id),
                ["character_video"] = () => _container.Resolve<VlogRepository>().GetVlogs().Select(x => x.Id),
                ["episode"] = () => _container.Resolve<AcrEpisodeRepository>().GetList().Select(x => x.Id),
                ["game"] = () => _container.Resolve<GamesRepository>().GetGames().Select(x => x.Id),
            };
            for (var i = 0; i < 500 && held.Any(h => !h.Value().Any()); i++)
            {
                EngineHost.Tick();
                System.Threading.Thread.Sleep(10);
            }

            foreach (var type in held.Keys)
            {
                Assert.True(Published(type).SequenceEqual(held[type]().OrderBy(id => id)), type + ": " + string.Join(",", held[type]()));
            }
            Assert.True(Published("sword").Length < _server.Content["sword"].Count());
            Assert.All(Published("daily_reward"), id => Assert.Equal(id, _container.Resolve<DailyRewardRepository>().GetDailyReward(id).Id));
            Assert.All(Published("community_game"), id => Assert.NotNull(_container.Resolve<CommunityGameRepository>().GetGameWithId(id)));
        }
    }
}
