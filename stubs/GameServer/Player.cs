// Stand-in for the game's backend server: one player's state (the "state" of the Me answer) and the actions that
// change it. Each action checks the few rules its content and call imply, changes the state, and returns the events
// the game applies to its own copy of the state (amounts are deltas; a spend is a negative amount).
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace SeldeTra.Stubs.GameServer
{
    public sealed class Player
    {
        #region state
        public sealed class State
        {
            public int credits;
            public int level;
            public List<Sword> swords = new List<Sword>();
            public List<RewardCollection> rewardCollections = new List<RewardCollection>();
            public List<Upgrade> upgrades = new List<Upgrade>();
            public Jobs jobs = new Jobs();
            public TimeGames timeGames = new TimeGames();
            public List<CommunityGame> communityGames = new List<CommunityGame>();
            public DailyReward dailyReward;
            public List<StoryCombination> storyCombinations = new List<StoryCombination>();
            public List<uint> trophies = new List<uint>();
            public List<uint> achievements = new List<uint>();
            public List<uint> unlocks = new List<uint>();
        }

        public sealed class Sword { public uint id; public int xp; public string cmd; }
        public sealed class RewardCollection { public uint id; public int level; public int amount; }
        public sealed class Upgrade { public int level; public int amount; }
        public sealed class Jobs { public List<ActiveJob> active = new List<ActiveJob>(); public List<uint> completed = new List<uint>(); }
        public sealed class ActiveJob { public uint id; public int nr; }
        public sealed class TimeGames { public List<ActiveTimeGame> active = new List<ActiveTimeGame>(); public List<uint> completed = new List<uint>(); }
        public sealed class StoryCombination { public uint id; public List<string> combinations = new List<string>(); }

        /// <summary>A running clock: duration is the seconds left until Ends, set when the state is read.</summary>
        public abstract class Timed
        {
            public int duration;
            [JsonIgnore] public DateTime Ends;
        }

        public sealed class ActiveTimeGame : Timed { public uint id; public List<uint> swordIds; public int timesShortened; }
        public sealed class CommunityGame : Timed { public uint id; public int plays; public int score; public int timesShortened; }
        public sealed class DailyReward : Timed { public uint id; public int step; public int count; }
        #endregion

        public sealed class Event
        {
            public string name;
            public object data;

            public Event(string name, object data)
            {
                this.name = name;
                this.data = data;
            }
        }

        const int ShortenPrice = 200;
        const int DailyRewardSeconds = 24 * 60 * 60;

        readonly GameServer _server;
        readonly List<Event> _events = new List<Event>();
        string _command;

        public Player(GameServer server, State state)
        {
            _server = server;
            Me = state;
        }

        public State Me { get; }
        /// <summary>What the player has met, visited or watched, by content type.</summary>
        public readonly Dictionary<string, HashSet<uint>> Seen = new Dictionary<string, HashSet<uint>>();

        /// <summary>Called before each action with its command (e.g. "shop-sword"): events of a refused action are dropped.</summary>
        public void Begin(string command)
        {
            _command = command;
            _events.Clear();
        }

        /// <summary>The state with every running clock's duration brought up to the server's time.</summary>
        public State Read()
        {
            var clocks = Me.timeGames.active.Cast<Timed>().Concat(Me.communityGames).Concat(new[] { Me.dailyReward });
            foreach (var clock in clocks.Where(c => c != null))
            {
                clock.duration = Left(clock);
            }
            return Me;
        }

        #region jobs
        public List<Event> JobStart(uint id)
        {
            _server.Item("job", id);
            Require(!Me.jobs.active.Any(j => j.id == id) && !Me.jobs.completed.Contains(id), "error_job_not_startable");
            Me.jobs.active.Add(new ActiveJob { id = id });
            return Done("jobStarted", new { jobId = id });
        }

        public List<Event> JobStop(uint id)
        {
            Me.jobs.active.Remove(ActiveJobOf(id));
            return Done("jobStopped", new { jobId = id });
        }

        /// <summary>Tasks complete in order: task is the active task's number plus one.</summary>
        public List<Event> JobCompleteTask(uint id, int task)
        {
            var job = ActiveJobOf(id);
            Require(task == job.nr + 1 && task <= _server.Item("job", id)["tasks"].Count(), "error_job_task_not_next");
            job.nr = task;
            return Done("jobCompletedTask", new { jobId = id, task });
        }

        public List<Event> JobComplete(uint id)
        {
            var job = ActiveJobOf(id);
            var vo = _server.Item("job", id);
            Require(job.nr >= vo["tasks"].Count(), "error_job_tasks_open");
            Me.jobs.active.Remove(job);
            Me.jobs.completed.Add(id);
            Add("jobCompleted", new { jobId = id });
            Grant(vo["rewards"]);
            return Done();
        }

        ActiveJob ActiveJobOf(uint id)
        {
            var job = Me.jobs.active.FirstOrDefault(j => j.id == id);
            Require(job != null, "error_job_not_active");
            return job;
        }
        #endregion

        #region time games
        /// <summary>
        /// A time game runs with swords the player owns for its content duration, less 5% for each whole level of each
        /// sword sent (the rule the game's sword picker shows).
        /// </summary>
        public List<Event> TimeGameStart(uint id, List<uint> swords)
        {
            var vo = _server.Item("time_game", id);
            Require(Me.timeGames.active.All(g => g.id != id), "error_time_game_active");
            Require(swords.All(s => Me.swords.Any(o => o.id == s)), "error_sword_not_owned");
            var share = 1 - swords.Sum(s => Math.Floor(SwordLevel(Me.swords.First(o => o.id == s).xp))) * 0.05;
            var game = new ActiveTimeGame { id = id, swordIds = swords, Ends = _server.Now.AddSeconds((int)vo["duration"] * share) };
            Me.timeGames.active.Add(game);
            return Done("timeGameStarted", new { timeGameId = id, duration = Left(game) });
        }

        public List<Event> TimeGameStop(uint id)
        {
            Me.timeGames.active.Remove(ActiveTimeGameOf(id));
            return Done("timeGameStopped", new { timeGameId = id });
        }

        public List<Event> TimeGameComplete(uint id)
        {
            var game = ActiveTimeGameOf(id);
            Require(Left(game) == 0, "error_time_game_running");
            Me.timeGames.active.Remove(game);
            Me.timeGames.completed.Add(id);
            Add("timeGameCompleted", new { timeGameId = id });
            Grant(_server.Item("time_game", id)["rewards"]);
            return Done();
        }

        public List<Event> TimeGameShorten(uint id, bool withCredits)
        {
            var game = ActiveTimeGameOf(id);
            Shorten(game, withCredits ? ShortenPrice << game.timesShortened++ : 0);
            return Done("timeGameShortened", new { timeGameId = id, duration = Left(game) });
        }

        ActiveTimeGame ActiveTimeGameOf(uint id)
        {
            var game = Me.timeGames.active.FirstOrDefault(g => g.id == id);
            Require(game != null, "error_time_game_not_active");
            return game;
        }
        #endregion

        #region community games
        /// <summary>Posts a finished round: the game then cools down for the content's cool_down seconds.</summary>
        public List<Event> CommunityGameStart(uint id, int score)
        {
            var vo = _server.Item("community_game", id);
            var game = Me.communityGames.FirstOrDefault(g => g.id == id);
            if (game == null)
            {
                Me.communityGames.Add(game = new CommunityGame { id = id, Ends = _server.Now });
            }
            Require(Left(game) == 0, "error_community_game_cooling_down");
            game.plays++;
            game.score = score;
            game.timesShortened = 0;
            game.Ends = _server.Now.AddSeconds((int?)vo["cool_down"] ?? 0);
            return Done("communityGameStarted", new { communityGameId = id, duration = Left(game), score });
        }

        public List<Event> CommunityGameShorten(uint id, bool withCredits)
        {
            var game = CommunityGameOf(id);
            Shorten(game, withCredits ? ShortenPrice << game.timesShortened++ : 0);
            return Done("communityGameShortened", new { communityGameId = id, duration = Left(game) });
        }

        /// <summary>Claims an event that has ended: the rewards of each points and plays threshold reached.</summary>
        public List<Event> CommunityGameComplete(uint id)
        {
            var game = CommunityGameOf(id);
            var vo = _server.Item("community_game", id);
            Require((DateTimeOffset?)vo["endDate"] < _server.Now, "error_community_game_running");
            Me.communityGames.Remove(game);
            Add("communityGameCompleted", new { communityGameId = id });
            Grant(vo["rewardsPoints"].Where(r => (int)r["threshold"] <= game.score).SelectMany(r => r["rewards"]));
            Grant(vo["rewardsPlays"].Where(r => (int)r["threshold"] <= game.plays).SelectMany(r => r["rewards"]));
            return Done();
        }

        CommunityGame CommunityGameOf(uint id)
        {
            var game = Me.communityGames.FirstOrDefault(g => g.id == id);
            Require(game != null, "error_community_game_not_played");
            return game;
        }
        #endregion

        #region shop and rewards
        public List<Event> BuySword(uint id, int amount)
        {
            var vo = _server.Item("sword", id);
            Require((bool?)vo["shop"] == true, "error_not_in_shop");
            Spend((int)vo["price"] * amount);
            GiveSword(id, amount);
            return Done();
        }

        public List<Event> BuyRewardCollection(uint id, int level)
        {
            var vo = _server.Item("reward_collection", id);
            Require((bool?)vo["shop"] == true, "error_not_in_shop");
            Spend((int)vo["price"]);
            GiveRewardCollection(id, level, 1);
            return Done();
        }

        public List<Event> BuyRewardCollectionUpgrade(uint id)
        {
            var vo = _server.Item("reward_collection_upgrade", id);
            Require((bool?)vo["shop"] == true, "error_not_in_shop");
            Spend((int)vo["price"]);
            GiveUpgrade((int)vo["level"], 1);
            return Done();
        }

        /// <summary>A sword with the ad flag, for a watched ad.</summary>
        public List<Event> GetSwordFromAd(uint id)
        {
            Require((bool?)_server.Item("sword", id)["ad"] == true, "error_not_an_ad_sword");
            GiveSword(id, 1);
            return Done();
        }

        public List<Event> GetCreditsFromAd(int amount)
        {
            GiveCredits(amount);
            return Done();
        }

        public List<Event> GetRewardCollectionUpgradeFromAd(int level)
        {
            GiveUpgrade(level, 1);
            return Done();
        }

        /// <summary>Opens one held collection, spending an upgrade of upgradedLevel when given; its rewards are its level's.</summary>
        public List<Event> RewardCollectionOpen(uint id, int level, int? upgradedLevel)
        {
            var vo = _server.Item("reward_collection", id);
            var held = Me.rewardCollections.FirstOrDefault(c => c.id == id && c.level == level && c.amount > 0);
            Require(held != null, "error_reward_collection_not_held");
            if (upgradedLevel.HasValue)
            {
                Require(Me.upgrades.Any(u => u.level == upgradedLevel && u.amount > 0), "error_upgrade_not_held");
                GiveUpgrade(upgradedLevel.Value, -1);
                level = upgradedLevel.Value;
            }
            GiveRewardCollection(id, held.level, -1);
            Grant(vo["levels"].First(l => (int)l["level"] == level)["rewards"]);
            return Done();
        }

        /// <summary>Claims today's daily reward slot; the next one comes a day later, one step on.</summary>
        public List<Event> DailyRewardGet(uint id, int slotNumber)
        {
            var daily = Me.dailyReward;
            Require(daily != null && daily.id == id && Left(daily) == 0, "error_daily_reward_not_ready");
            var slots = _server.Item("daily_reward", id)["slots"];
            var slot = slots.FirstOrDefault(s => (int)s["slotNumber"] == slotNumber);
            Require(slot != null, "error_daily_reward_slot");
            // The game shows three slots from index step - 1, so the steps go round before the last slot; the last
            // step of a round is the big daily reward.
            daily.step = daily.step % (slots.Count() - 2) + 1;
            daily.count++;
            daily.Ends = _server.Now.AddSeconds(DailyRewardSeconds);
            Add("dailyReward", new { dailyRewardId = id, duration = Left(daily), nextStep = daily.step });
            if (daily.step == 1)
            {
                Add("bigDailyReward", new { });
            }
            Grant(new[] { slot["reward"] });
            return Done();
        }
        #endregion

        #region unlocks and views
        public List<Event> UnlockTrophy(uint id)
        {
            _server.Item("trophy", id);
            if (Me.trophies.Contains(id))
            {
                return Done();
            }
            Me.trophies.Add(id);
            return Done("trophy", new { trophy_id = id });
        }

        /// <summary>An achievement's reward is its sword.</summary>
        public List<Event> UnlockAchievement(uint id)
        {
            var vo = _server.Item("achievement", id);
            if (Me.achievements.Contains(id))
            {
                return Done();
            }
            Me.achievements.Add(id);
            Add("achievement", new { achievement_id = id });
            GiveSword((uint)vo["sword_id"], 1);
            return Done();
        }

        /// <summary>Records the swords chosen in an episode; a new combination grants its rewards once.</summary>
        public List<Event> StoryCreate(uint videoId, List<uint> swords)
        {
            var vo = _server.Item("story", videoId);
            var combination = string.Join("-", swords);
            var story = Me.storyCombinations.FirstOrDefault(c => c.id == videoId);
            if (story == null)
            {
                Me.storyCombinations.Add(story = new StoryCombination { id = videoId });
            }
            if (story.combinations.Contains(combination))
            {
                return Done();
            }
            story.combinations.Add(combination);
            Add("storyCreated", new { storyId = videoId, combination });
            var rewarded = vo["rewards_combinations"]?.FirstOrDefault(c => (string)c["combination"] == combination);
            Grant(rewarded?["rewards"]);
            return Done();
        }

        /// <summary>
        /// Character meets, location visits, video watches and episode hearings are recorded; the first one grants the
        /// item's rewards, when its content has any (the episodes' "rewards", a field only the server reads).
        /// </summary>
        public List<Event> See(string type, uint id)
        {
            var vo = _server.Item(type, id);
            HashSet<uint> seen;
            if (!Seen.TryGetValue(type, out seen))
            {
                Seen[type] = seen = new HashSet<uint>();
            }
            Grant(seen.Add(id) ? vo["rewards"] : null);
            return Done();
        }
        #endregion

        #region helpers
        void GiveSword(uint id, int amount)
        {
            var sword = Me.swords.FirstOrDefault(s => s.id == id);
            var levelUp = 0;
            if (sword == null)
            {
                Me.swords.Add(sword = new Sword { id = id });
            }
            else
            {
                levelUp = (int)SwordLevel(sword.xp + amount) - (int)SwordLevel(sword.xp);
            }
            sword.xp += amount;
            sword.cmd = _command;
            if (!Me.unlocks.Contains(id))
            {
                Me.unlocks.Add(id);
            }
            Add("swordUnlock", new { swordId = id, amount, levelUp });
        }

        void GiveRewardCollection(uint id, int level, int amount)
        {
            var held = Me.rewardCollections.FirstOrDefault(c => c.id == id && c.level == level);
            if (held == null)
            {
                Me.rewardCollections.Add(held = new RewardCollection { id = id, level = level });
            }
            held.amount += amount;
            Add("rewardCollection", new { rewardCollectionId = id, level, amount });
        }

        void GiveUpgrade(int level, int amount)
        {
            var upgrade = Me.upgrades.FirstOrDefault(u => u.level == level);
            if (upgrade == null)
            {
                Me.upgrades.Add(upgrade = new Upgrade { level = level });
            }
            upgrade.amount += amount;
            Add("rewardCollectionUpgrade", new { level, amount });
        }

        void GiveCredits(int amount)
        {
            Me.credits += amount;
            Add("credits", new { amount });
        }

        /// <summary>Each reward ({type, id, amount, level, upgrade_level}) as its event; any other type unlocks the item.</summary>
        void Grant(IEnumerable<JToken> rewards)
        {
            foreach (var reward in rewards ?? Enumerable.Empty<JToken>())
            {
                var type = (string)reward["type"];
                var id = (uint?)reward["id"] ?? 0;
                var amount = (int?)reward["amount"] ?? 1;
                switch (type)
                {
                    case "credit": GiveCredits(amount); break;
                    case "sword": GiveSword(id, amount); break;
                    case "reward_collection": GiveRewardCollection(id, (int?)reward["level"] ?? 1, amount); break;
                    case "reward_collection_upgrade": GiveUpgrade((int?)reward["upgrade_level"] ?? 2, amount); break;
                    default:
                        if (!Me.unlocks.Contains(id))
                        {
                            Me.unlocks.Add(id);
                        }
                        Add("contentItemUnlock", new { contentItemId = id, type, amount });
                        break;
                }
            }
        }

        void Spend(int price)
        {
            if (price > Me.credits)
            {
                throw new Refusal(402, "error_not_enough_credits", "price " + price + ", credits " + Me.credits);
            }
            GiveCredits(-price);
        }

        /// <summary>Halves the time left, for an ad or for the price in credits.</summary>
        void Shorten(Timed clock, int price)
        {
            Require(Left(clock) > 1, "error_nothing_to_shorten");
            if (price > 0)
            {
                Spend(price);
            }
            clock.Ends = _server.Now.AddSeconds(Left(clock) / 2);
        }

        int Left(Timed clock)
        {
            return Math.Max(0, (int)Math.Ceiling((clock.Ends - _server.Now).TotalSeconds));
        }

        static double SwordLevel(int xp)
        {
            return Math.Log(xp, 5) + 1;
        }

        static void Require(bool rule, string key)
        {
            if (!rule)
            {
                throw new Refusal(409, key, key.Substring(6).Replace('_', ' '));
            }
        }

        void Add(string name, object data)
        {
            _events.Add(new Event(name, data));
        }

        /// <summary>Adds the event, if any, and hands over the events gathered so far by this call.</summary>
        List<Event> Done(string name = null, object data = null)
        {
            if (name != null)
            {
                Add(name, data);
            }
            var events = _events.ToList();
            _events.Clear();
            return events;
        }
        #endregion
    }
}
