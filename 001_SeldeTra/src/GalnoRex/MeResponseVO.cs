using System.Collections.Generic;

namespace GalnoRex
{
    /// <summary>
    /// The server's answer to "me": the player's whole state, which replaces the local one.
    /// Lists start empty so the event handlers can add to them before the first answer.
    /// </summary>
    public class MeResponseVO
    {
        public State state;

        public class State
        {
            public int level;
            public int credits;
            public List<uint> unlocks = new List<uint>();
            public List<uint> trophies = new List<uint>();
            public List<uint> achievements = new List<uint>();
            public List<StoryCombination> storyCombinations = new List<StoryCombination>();
            public DailyReward dailyReward;
            public List<Sword> swords = new List<Sword>();
            public List<RewardCollection> rewardCollections = new List<RewardCollection>();
            public List<Upgrade> upgrades = new List<Upgrade>();
            public Jobs jobs = new Jobs();
            public TimeGames timeGames = new TimeGames();
            public List<CommunityGame> communityGames = new List<CommunityGame>();

            /// <summary>
            /// Ids of every content item the player has unlocked.
            /// </summary>
            public List<uint> GetUnlocks()
            {
                return unlocks;
            }

            public class Sword
            {
                public uint id;
                public int xp;
                /// <summary>
                /// The server command that banked the sword, e.g. "episode-identify".
                /// </summary>
                public string cmd;
            }

            public class RewardCollection
            {
                public uint id;
                public int amount;
                public int level;
            }

            public class Upgrade
            {
                public int level;
                public int amount;
            }

            public class StoryCombination
            {
                public uint id;
                public List<string> combinations = new List<string>();
            }

            public class DailyReward
            {
                public uint id;
                public int duration;
                public int step;
                public int count;
            }

            public class CommunityGame
            {
                public uint id;
                public int duration;
                public int plays;
                public int score;
                public int timesShortened;
            }

            public class Jobs
            {
                public List<ActiveJob> active = new List<ActiveJob>();
                public List<uint> completed = new List<uint>();

                public class ActiveJob
                {
                    public uint id;
                    /// <summary>
                    /// The number of the task the player is on.
                    /// </summary>
                    public int nr;
                }
            }

            public class TimeGames
            {
                public List<ActiveTimeGame> active = new List<ActiveTimeGame>();
                public List<uint> completed = new List<uint>();

                public class ActiveTimeGame
                {
                    public uint id;
                    /// <summary>
                    /// Seconds left when the state was sent.
                    /// </summary>
                    public int duration;
                    public List<uint> swordIds = new List<uint>();
                    public int timesShortened;
                }
            }
        }
    }
}
