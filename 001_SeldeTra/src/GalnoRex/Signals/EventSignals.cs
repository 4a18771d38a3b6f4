/*
 * Pairs each payload class of EventsResponseVO.Event, brought in by the static using, with its own
 * Zenject signal type. Listeners subscribe to the signal. A sender injects the nested Trigger and
 * fires it with the parsed payload. Each pair must also be bound in GalnoRexSignalsInstaller
 * before either half can be injected.
 */
using Zenject;
using static GalnoRex.EventsResponseVO.Event;

namespace GalnoRex.Signals
{
    // One signal per server event; BackendService fires them from the events of each answer.

    public class CreditsEventSignal : Signal<CreditsData>
    {
        /// <summary>
        /// An empty subclass: its base supplies the firing with a CreditsData. It exists as its own
        /// type so injection can tell this trigger apart from the others.
        /// </summary>
        public class Trigger : TriggerBase
        {
        }
    }

    public class SwordUnlockEventSignal : Signal<SwordUnlockData>
    {
        public class Trigger : TriggerBase
        {
        }
    }

    public class ContentItemUnlockEventSignal : Signal<ContentItemUnlockData>
    {
        public class Trigger : TriggerBase
        {
        }
    }

    /// <summary>
    /// Carries RewardCollectionData, which is the collection's id together with its level and
    /// amount.
    /// </summary>
    public class RewardCollectionSignal : Signal<RewardCollectionData>
    {
        public class Trigger : TriggerBase
        {
        }
    }

    public class RewardCollectionUpgradeSignal : Signal<RewardCollectionUpgradeData>
    {
        public class Trigger : TriggerBase
        {
        }
    }

    public class DailyRewardEventSignal : Signal<DailyRewardData>
    {
        public class Trigger : TriggerBase
        {
        }
    }

    /// <summary>
    /// Its payload has no fields, so listeners learn only that the big daily reward happened.
    /// </summary>
    public class BigDailyRewardEventSignal : Signal<BigDailyRewardData>
    {
        public class Trigger : TriggerBase
        {
        }
    }

    public class JobStartedEventSignal : Signal<JobStartedData>
    {
        public class Trigger : TriggerBase
        {
        }
    }

    public class JobCompletedEventSignal : Signal<JobCompletedData>
    {
        public class Trigger : TriggerBase
        {
        }
    }

    public class JobStoppedEventSignal : Signal<JobStoppedData>
    {
        public class Trigger : TriggerBase
        {
        }
    }

    public class JobCompletedTaskEventSignal : Signal<JobCompletedTaskData>
    {
        public class Trigger : TriggerBase
        {
        }
    }

    public class TimeGameStartedEventSignal : Signal<TimeGameStartedData>
    {
        public class Trigger : TriggerBase
        {
        }
    }

    public class TimeGameShortenedEventSignal : Signal<TimeGameShortenedData>
    {
        public class Trigger : TriggerBase
        {
        }
    }

    public class TimeGameCompletedEventSignal : Signal<TimeGameCompletedData>
    {
        public class Trigger : TriggerBase
        {
        }
    }

    public class TimeGameStoppedEventSignal : Signal<TimeGameStoppedData>
    {
        public class Trigger : TriggerBase
        {
        }
    }

    public class CommunityGameStartedEventSignal : Signal<CommunityGameStartedData>
    {
        public class Trigger : TriggerBase
        {
        }
    }

    public class CommunityGameShortenedEventSignal : Signal<CommunityGameShortenedData>
    {
        public class Trigger : TriggerBase
        {
        }
    }

    public class CommunityGameCompletedEventSignal : Signal<CommunityGameCompletedData>
    {
        public class Trigger : TriggerBase
        {
        }
    }

    /// <summary>
    /// Fired with StoryCombinationData, so its payload is a story id and one combination string,
    /// not a story object.
    /// </summary>
    public class StoryCreatedEventSignal : Signal<StoryCombinationData>
    {
        public class Trigger : TriggerBase
        {
        }
    }

    public class TrophyEventSignal : Signal<TrophyData>
    {
        public class Trigger : TriggerBase
        {
        }
    }

    /// <summary>
    /// The last event signal. A new event needs its payload class, a signal here and both of its
    /// bindings in the installer.
    /// </summary>
    public class AchievementEventSignal : Signal<AchievementData>
    {
        public class Trigger : TriggerBase
        {
        }
    }
}
