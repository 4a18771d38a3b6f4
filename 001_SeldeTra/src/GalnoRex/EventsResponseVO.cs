/*
 * Holds the event list that every server answer carries, plus one payload class per kind of event.
 * Each event's data string is read into one of these payload classes. ResponseVO<T> extends this
 * class, so every typed answer has its events beside its result. Each payload class is the
 * parameter of one signal in EventSignals, which passes it on to listeners unchanged.
 */
using System.Collections.Generic;
using GalnoRex.Content;

namespace GalnoRex
{
    /// <summary>
    /// The events an answer carries: each one is a change to the player's state, with its data as a
    /// JSON string that BackendService hands to the matching GalnoRex signal.
    /// </summary>
    public class EventsResponseVO
    {
        /// <summary>
        /// Starts as an empty list, so a loop over events needs no null check when nothing has been
        /// added.
        /// </summary>
        public List<Event> events = new List<Event>();

        public class Event
        {
            public string name;
            /// <summary>
            /// Kept as raw JSON text rather than an object, so one Event class can carry any of the
            /// payload shapes below.
            /// </summary>
            public string data;

            public class CreditsData { public int amount; }

            public class SwordUnlockData { public uint swordId; public int amount; public int levelUp; }

            public class ContentItemUnlockData { public uint contentItemId; public ContentType type; public int amount; }

            public class RewardCollectionData { public uint rewardCollectionId; public int level; public int amount; }

            public class RewardCollectionUpgradeData { public int level; public int amount; }

            public class DailyRewardData { public uint dailyRewardId; public int duration; public int nextStep; }

            /// <summary>
            /// Has no fields: the arrival of the event is its whole message.
            /// </summary>
            public class BigDailyRewardData { }

            public class JobStartedData { public uint jobId; }

            public class JobCompletedData { public uint jobId; }

            public class JobStoppedData { public uint jobId; }

            public class JobCompletedTaskData { public uint jobId; public int task; }

            public class TimeGameStartedData { public uint timeGameId; public int duration; }

            public class TimeGameShortenedData { public uint timeGameId; public int duration; }

            public class TimeGameCompletedData { public uint timeGameId; }

            public class TimeGameStoppedData { public uint timeGameId; }

            public class CommunityGameStartedData { public uint communityGameId; public int duration; public int score; }

            public class CommunityGameShortenedData { public uint communityGameId; public int duration; }

            public class CommunityGameCompletedData { public uint communityGameId; }

            public class StoryCombinationData { public uint storyId; public string combination; }

            public class TrophyData { public uint trophy_id; }

            public class AchievementData { public uint achievement_id; }
        }
    }
}
