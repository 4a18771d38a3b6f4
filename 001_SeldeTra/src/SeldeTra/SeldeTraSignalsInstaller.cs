/*
 * Registers 27 Zenject signals, each with its nested Trigger, so code can inject the signal to
 * subscribe and the trigger to fire it. Each signal needs both lines: without them, resolving
 * either type fails at injection time. The order of the pairs carries no meaning; blank lines only
 * group them by kind.
 */
using Zenject;

namespace SeldeTra {
    public class SeldeTraSignalsInstaller : Installer {
        public override void InstallBindings() {
            // App launch signals; the first two carry SeldeTraSettings and the last carries
            // QuavaVioLaunchArgs, which QuavaVioLaunchListener subscribes to.
            Container.BindSignal<QuavaVioWillLaunchSignal>();
            Container.BindTrigger<QuavaVioWillLaunchSignal.Trigger>();
            Container.BindSignal<QuavaVioDidLaunchSignal>();
            Container.BindTrigger<QuavaVioDidLaunchSignal.Trigger>();
            Container.BindSignal<QuavaVioDidLaunchWithArgsSignal>();
            Container.BindTrigger<QuavaVioDidLaunchWithArgsSignal.Trigger>();

            // Detail views and map exploration events, carrying a content object or a uint id.
            Container.BindSignal<CharacterDetailsViewedSignal>();
            Container.BindTrigger<CharacterDetailsViewedSignal.Trigger>();
            Container.BindSignal<SwordDetailsViewedSignal>();
            Container.BindTrigger<SwordDetailsViewedSignal.Trigger>();
            Container.BindSignal<MapLocationDetailsViewedSignal>();
            Container.BindTrigger<MapLocationDetailsViewedSignal.Trigger>();
            Container.BindSignal<MapLocationItemFoundSignal>();
            Container.BindTrigger<MapLocationItemFoundSignal.Trigger>();
            Container.BindSignal<MapLocationExploredSignal>();
            Container.BindTrigger<MapLocationExploredSignal.Trigger>();

            // Start, stop and viewed events for episode and vlog videos, each carrying the video
            // object.
            Container.BindSignal<EpisodeVideoViewedSignal>();
            Container.BindTrigger<EpisodeVideoViewedSignal.Trigger>();
            Container.BindSignal<EpisodeVideoStartedSignal>();
            Container.BindTrigger<EpisodeVideoStartedSignal.Trigger>();
            Container.BindSignal<EpisodeVideoStoppedSignal>();
            Container.BindTrigger<EpisodeVideoStoppedSignal.Trigger>();
            Container.BindSignal<VlogVideoViewedSignal>();
            Container.BindTrigger<VlogVideoViewedSignal.Trigger>();
            Container.BindSignal<VlogVideoStartedSignal>();
            Container.BindTrigger<VlogVideoStartedSignal.Trigger>();
            Container.BindSignal<VlogVideoStoppedSignal>();
            Container.BindTrigger<VlogVideoStoppedSignal.Trigger>();


            // Page-view signals without payload.
            Container.BindSignal<AllSwordsPageViewedSignal>();
            Container.BindTrigger<AllSwordsPageViewedSignal.Trigger>();
            Container.BindSignal<MySwordsPageViewedSignal>();
            Container.BindTrigger<MySwordsPageViewedSignal.Trigger>();
            Container.BindSignal<PlayerJobsPageViewedSignal>();
            Container.BindTrigger<PlayerJobsPageViewedSignal.Trigger>();
            Container.BindSignal<AdventureJobsPageViewedSignal>();
            Container.BindTrigger<AdventureJobsPageViewedSignal.Trigger>();
            Container.BindSignal<AdventureJobsSwordSelectPageViewedSignal>();
            Container.BindTrigger<AdventureJobsSwordSelectPageViewedSignal.Trigger>();
            Container.BindSignal<EpisodesPageViewedSignal>();
            Container.BindTrigger<EpisodesPageViewedSignal.Trigger>();
            Container.BindSignal<VlogsPageViewedSignal>();
            Container.BindTrigger<VlogsPageViewedSignal.Trigger>();

            // The map location view carries a uint id; the inventory and display-name views carry
            // nothing.
            Container.BindSignal<MapLocationViewedSignal>();
            Container.BindTrigger<MapLocationViewedSignal.Trigger>();
            Container.BindSignal<InventoryViewedSignal>();
            Container.BindTrigger<InventoryViewedSignal.Trigger>();
            Container.BindSignal<SetDisplayNameViewedSignal>();
            Container.BindTrigger<SetDisplayNameViewedSignal.Trigger>();

            // Purchase and reward events, carrying a Sword, a RewardCollection or a string.
            Container.BindSignal<BuySwordSignal>();
            Container.BindTrigger<BuySwordSignal.Trigger>();
            Container.BindSignal<BuyChestSignal>();
            Container.BindTrigger<BuyChestSignal.Trigger>();
            Container.BindSignal<DailyRewardSelectedSignal>();
            Container.BindTrigger<DailyRewardSelectedSignal.Trigger>();
        }
    }
}
