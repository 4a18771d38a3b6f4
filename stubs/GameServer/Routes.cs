// Stand-in for the game's backend server: the paths it answers (those of GalnoRex.Backbone.BackendPaths and
// CloudFrontService) and the arguments each reads from the POST body. Answers are {data, events}.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace SeldeTra.Stubs.GameServer
{
    /// <summary>One request: its path, query, JSON body and auth token.</summary>
    public sealed class Call
    {
        public readonly string Path;
        public readonly HttpListenerRequest Request;
        public readonly JObject Body;
        public readonly string Token;

        public Call(HttpListenerRequest request, string path)
        {
            Path = path;
            Request = request;
            using (var reader = new StreamReader(request.InputStream))
            {
                var text = reader.ReadToEnd();
                Body = text.Length > 0 ? JObject.Parse(text) : new JObject();
            }
            Token = request.Headers["Authorization"]?.Replace("Bearer ", "");
        }

        public uint Id(string name) => (uint?)Body[name] ?? throw new Refusal(400, "error_bad_request", "no " + name);
        public int Number(string name) => (int?)Body[name] ?? throw new Refusal(400, "error_bad_request", "no " + name);
        public List<uint> Ids(string name) => Body[name]?.ToObject<List<uint>>() ?? throw new Refusal(400, "error_bad_request", "no " + name);
    }

    static class Routes
    {
        public static Dictionary<string, Func<Call, object>> Build(GameServer server)
        {
            Func<Call, Player> me = c => string.IsNullOrEmpty(c.Token)
                ? throw new Refusal(401, "error_not_logged_in", "no auth token")
                : server.Player(c.Token);
            // An action answers no data and the events it caused; each event's data is its payload as a JSON string.
            Func<Func<Call, Player, List<Player.Event>>, Func<Call, object>> act = action => c =>
            {
                var player = me(c);
                player.Begin(c.Path.Substring("api/v1/".Length).Replace('/', '-'));
                var events = action(c, player).Select(e => new { e.name, data = JsonConvert.SerializeObject(e.data) });
                return new { data = (object)null, events };
            };

            return new Dictionary<string, Func<Call, object>>
            {
                ["GET api/v1/config"] = c => Data(server.Config),
                ["GET api/v1/information/country-code"] = c => Data(server.Content["country"]["code"]),
                ["GET api/v1/country-config"] = c => Data(server.Content["country"]["configs"][c.Request.QueryString["country"] ?? ""]
                    ?? throw new Refusal(404, "error_not_found", "no country config for " + c.Request.QueryString["country"])),
                ["GET api/v1/content/*"] = c => Data(server.ContentOf(c.Path.Split('/').Last(), c.Request.QueryString["language"])),
                ["GET api/v1/me"] = c => Data(new { state = me(c).Read() }),

                ["POST api/v1/job/start"] = act((c, p) => p.JobStart(c.Id("jobId"))),
                ["POST api/v1/job/stop"] = act((c, p) => p.JobStop(c.Id("jobId"))),
                ["POST api/v1/job/complete"] = act((c, p) => p.JobComplete(c.Id("jobId"))),
                ["POST api/v1/job/complete-task"] = act((c, p) => p.JobCompleteTask(c.Id("jobId"), c.Number("task"))),

                ["POST api/v1/time-game/start"] = act((c, p) => p.TimeGameStart(c.Id("timeGameId"), c.Ids("swordIds"))),
                ["POST api/v1/time-game/stop"] = act((c, p) => p.TimeGameStop(c.Id("timeGameId"))),
                ["POST api/v1/time-game/complete"] = act((c, p) => p.TimeGameComplete(c.Id("timeGameId"))),
                ["POST api/v1/time-game/shorten-with-ad"] = act((c, p) => p.TimeGameShorten(c.Id("timeGameId"), false)),
                ["POST api/v1/time-game/shorten-with-credits"] = act((c, p) => p.TimeGameShorten(c.Id("timeGameId"), true)),

                ["POST api/v1/community-game/start"] = act((c, p) => p.CommunityGameStart(c.Id("communityGameId"), c.Number("score"))),
                ["POST api/v1/community-game/complete"] = act((c, p) => p.CommunityGameComplete(c.Id("communityGameId"))),
                ["POST api/v1/community-game/shorten-with-ad"] = act((c, p) => p.CommunityGameShorten(c.Id("communityGameId"), false)),
                ["POST api/v1/community-game/shorten-with-credits"] = act((c, p) => p.CommunityGameShorten(c.Id("communityGameId"), true)),

                ["POST api/v1/shop/sword"] = act((c, p) => p.BuySword(c.Id("swordId"), c.Number("amount"))),
                ["POST api/v1/shop/reward-collection"] = act((c, p) => p.BuyRewardCollection(c.Id("rewardCollectionId"), c.Number("level"))),
                ["POST api/v1/shop/reward-collection-upgrade"] = act((c, p) => p.BuyRewardCollectionUpgrade(c.Id("rewardCollectionUpgradeId"))),
                ["POST api/v1/shop/sword-from-ad"] = act((c, p) => p.GetSwordFromAd(c.Id("swordId"))),
                ["POST api/v1/shop/credits-from-ad"] = act((c, p) => p.GetCreditsFromAd(c.Number("amount"))),
                ["POST api/v1/reward-collection/open"] = act((c, p) =>
                    p.RewardCollectionOpen(c.Id("rewardCollectionId"), c.Number("level"), (int?)c.Body["upgradedLevel"])),
                ["POST api/v1/reward-collection-upgrade/from-ad"] = act((c, p) => p.GetRewardCollectionUpgradeFromAd(c.Number("level"))),
                ["POST api/v1/daily-reward/get"] = act((c, p) => p.DailyRewardGet(c.Id("dailyRewardId"), c.Number("slotNumber"))),

                ["POST api/v1/trophy/unlock"] = act((c, p) => p.UnlockTrophy(c.Id("trophyId"))),
                ["POST api/v1/achievement/unlock"] = act((c, p) => p.UnlockAchievement(c.Id("achievementId"))),
                ["POST api/v1/story/create"] = act((c, p) => p.StoryCreate(c.Id("storyId"), c.Ids("swordIds"))),
                ["POST api/v1/character-video/watch"] = act((c, p) => p.See("character_video", c.Id("characterVideoId"))),
                ["POST api/v1/character/meet"] = act((c, p) => p.See("character", c.Id("characterId"))),
                ["POST api/v1/map-location/visit"] = act((c, p) => p.See("map_location", c.Id("mapLocationId"))),
                ["POST api/v1/episode/identify"] = act((c, p) => p.See("episode", c.Id("episodeId"))),
            };
        }

        static object Data(object data)
        {
            return new { data };
        }
    }
}
