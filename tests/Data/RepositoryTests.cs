/*
 * Checks that each repository resolved from the app's container ends up holding exactly the ids of
 * the stub server's items of the matching content type whose publish time has passed. The
 * constructor starts the server and then the app against it, and Dispose stops them in reverse
 * order. Published builds the expected ids from the server's content, and the test waits until
 * every repository has items before comparing sorted ids type by type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Common.Repositories;
using SeldeTra.Stubs.GameServer;
using Xunit;
using Zenject;
using static SeldeTra.Tests.App;

namespace SeldeTra.Tests.Data
{
    public class RepositoryTests : IDisposable
    {
        private readonly GameServer _server = new GameServer(0);
        private readonly DiContainer _container;

        public RepositoryTests()
        {
            NewDevice();
            _server.Start();
            // The container is kept so the test can resolve repositories from the same app the
            // server was handed to.
            _container = App.Start(_server);
        }

        public void Dispose()
        {
            // The app is stopped before its server is disposed, the reverse of the constructor's
            // order.
            Stop();
            _server.Dispose();
        }

        // The ids of the server's items of a type, less those published later than now.
        private uint[] Published(string type) =>
            _server.Content[type].Where(i => i["publish_start"] == null || DateTimeOffset.Parse((string)i["publish_start"]) <= DateTimeOffset.UtcNow)
                .Select(i => (uint)i["id"]).OrderBy(id => id).ToArray();

        [Fact]
        public void Repositories_HoldTheServersPublishedItems()
        {
            // Each key is a server content type and each value re-reads its repository on every
            // call, so the wait below sees loading as it happens. The keys do not all match
            // repository names (for example "time_game" is read from AdventureJobRepository and
            // "story" from VideoRepository), so this table is where a type is paired with its
            // repository.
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
            // Only non-empty is awaited, so a repository that has loaded some but not all items
            // still reaches the comparison below.
            Until(() => held.All(h => h.Value().Any()));

            foreach (var type in held.Keys)
            {
                // Both sides are sorted, so repository order does not matter, but SequenceEqual
                // still counts duplicates; the failure message lists the held ids unsorted.
                Assert.True(Published(type).SequenceEqual(held[type]().OrderBy(id => id)), type + ": " + string.Join(",", held[type]()));
            }
            // Requires at least one sword with a future publish_start, so the filtering checked
            // above is not vacuous for swords.
            Assert.True(Published("sword").Length < _server.Content["sword"].Count());
            // Daily rewards and community games are looked up one id at a time and are not part of
            // the wait above; with no published ids, Assert.All passes.
            Assert.All(Published("daily_reward"), id => Assert.Equal(id, _container.Resolve<DailyRewardRepository>().GetDailyReward(id).Id));
            Assert.All(Published("community_game"), id => Assert.NotNull(_container.Resolve<CommunityGameRepository>().GetGameWithId(id)));
        }
    }
}
