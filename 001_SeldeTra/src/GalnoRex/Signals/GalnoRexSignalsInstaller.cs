/*
 * Each signal takes two calls: BindSignal for the signal itself, then BindTrigger for its nested
 * Trigger. Listeners inject the signal and senders inject the trigger. Because this is a plain
 * Installer rather than a MonoInstaller, it is not a scene component and has to be installed from
 * another installer's code.
 */
using Zenject;

namespace GalnoRex.Signals
{
    /// <summary>
    /// Binds every GalnoRex signal with its trigger: the server events, the error signals and the
    /// login state.
    /// </summary>
    public class GalnoRexSignalsInstaller : Installer
    {
        /// <summary>
        /// Runs when the container installs this installer. If a signal is missing here, any class
        /// that injects it or its Trigger fails to resolve.
        /// </summary>
        public override void InstallBindings()
        {
            // LoginController injects the LoggedIn and LoggedOut triggers. It fires LoggedIn after
            // the player state syncs and LoggedOut before it signs out of the service.
            Container.BindSignal<LoggedInSignal>();
            Container.BindTrigger<LoggedInSignal.Trigger>();
            Container.BindSignal<LoggedOutSignal>();
            Container.BindTrigger<LoggedOutSignal.Trigger>();
            // The two error signals carry the message, the full error text or the server's error,
            // and the IRestResponse. They are how a failed request reaches the pages.
            Container.BindSignal<NetworkErrorSignal>();
            Container.BindTrigger<NetworkErrorSignal.Trigger>();
            Container.BindSignal<BackendErrorSignal>();
            Container.BindTrigger<BackendErrorSignal.Trigger>();
            // Carries a content item id and the seconds it still has to wait.
            Container.BindSignal<CooldownErrorSignal>();
            Container.BindTrigger<CooldownErrorSignal.Trigger>();
            // From here on, the bindings follow the payload classes of EventsResponseVO.Event in
            // the same order, one pair per class.
            Container.BindSignal<CreditsEventSignal>();
            Container.BindTrigger<CreditsEventSignal.Trigger>();
            Container.BindSignal<SwordUnlockEventSignal>();
            Container.BindTrigger<SwordUnlockEventSignal.Trigger>();
            Container.BindSignal<ContentItemUnlockEventSignal>();
            Container.BindTrigger<ContentItemUnlockEventSignal.Trigger>();
            Container.BindSignal<RewardCollectionSignal>();
            Container.BindTrigger<RewardCollectionSignal.Trigger>();
            Container.BindSignal<RewardCollectionUpgradeSignal>();
            Container.BindTrigger<RewardCollectionUpgradeSignal.Trigger>();
            Container.BindSignal<DailyRewardEventSignal>();
            Container.BindTrigger<DailyRewardEventSignal.Trigger>();
            Container.BindSignal<BigDailyRewardEventSignal>();
            Container.BindTrigger<BigDailyRewardEventSignal.Trigger>();
            Container.BindSignal<JobStartedEventSignal>();
            Container.BindTrigger<JobStartedEventSignal.Trigger>();
            Container.BindSignal<JobCompletedEventSignal>();
            Container.BindTrigger<JobCompletedEventSignal.Trigger>();
            Container.BindSignal<JobStoppedEventSignal>();
            Container.BindTrigger<JobStoppedEventSignal.Trigger>();
            Container.BindSignal<JobCompletedTaskEventSignal>();
            Container.BindTrigger<JobCompletedTaskEventSignal.Trigger>();
            Container.BindSignal<TimeGameStartedEventSignal>();
            Container.BindTrigger<TimeGameStartedEventSignal.Trigger>();
            Container.BindSignal<TimeGameShortenedEventSignal>();
            Container.BindTrigger<TimeGameShortenedEventSignal.Trigger>();
            Container.BindSignal<TimeGameCompletedEventSignal>();
            Container.BindTrigger<TimeGameCompletedEventSignal.Trigger>();
            Container.BindSignal<TimeGameStoppedEventSignal>();
            Container.BindTrigger<TimeGameStoppedEventSignal.Trigger>();
            Container.BindSignal<CommunityGameStartedEventSignal>();
            Container.BindTrigger<CommunityGameStartedEventSignal.Trigger>();
            Container.BindSignal<CommunityGameShortenedEventSignal>();
            Container.BindTrigger<CommunityGameShortenedEventSignal.Trigger>();
            Container.BindSignal<CommunityGameCompletedEventSignal>();
            Container.BindTrigger<CommunityGameCompletedEventSignal.Trigger>();
            // This is the only event signal whose name does not follow its payload class,
            // StoryCombinationData.
            Container.BindSignal<StoryCreatedEventSignal>();
            Container.BindTrigger<StoryCreatedEventSignal.Trigger>();
            Container.BindSignal<TrophyEventSignal>();
            Container.BindTrigger<TrophyEventSignal.Trigger>();
            // Every event signal declared in EventSignals has a pair above. A new signal added
            // there needs its two lines here as well.
            Container.BindSignal<AchievementEventSignal>();
            Container.BindTrigger<AchievementEventSignal.Trigger>();
        }
    }
}
