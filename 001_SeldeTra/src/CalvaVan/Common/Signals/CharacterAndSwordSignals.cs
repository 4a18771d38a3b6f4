using UnityEngine.Scripting;
using Zenject;

namespace CalvaVan.Common.Signals
{
    /// <summary>
    /// Each signal carries its payload type as the generic argument; the nested Trigger is what
    /// senders inject to fire it, and listeners subscribe to the signal type.
    /// </summary>
    public class MapLocationExploredSignal : Signal<MapLocation>
    {
        public class Trigger : TriggerBase
        {
        }
    }

    /// <summary>
    /// Episode and vlog videos each report viewed, started and stopped as separate signals, so a
    /// listener can track playback without polling.
    /// </summary>
    public class EpisodeVideoViewedSignal : Signal<EpisodeVideo>
    {
        public class Trigger : TriggerBase
        {
        }
    }
    
    public class EpisodeVideoStoppedSignal : Signal<EpisodeVideo>
    {
        public class Trigger : TriggerBase
        {
        }
    }
    
    public class EpisodeVideoStartedSignal : Signal<EpisodeVideo>
    {
        public class Trigger : TriggerBase
        {
        }
    }
    
    public class VlogVideoViewedSignal : Signal<VlogVideo>
    {
        public class Trigger : TriggerBase
        {
        }
    }
    
    public class VlogVideoStoppedSignal : Signal<VlogVideo>
    {
        public class Trigger : TriggerBase
        {
        }
    }
    
    public class VlogVideoStartedSignal : Signal<VlogVideo>
    {
        public class Trigger : TriggerBase
        {
        }
    }
    
    /// <summary>
    /// Page-view signals carry no payload; the signal type alone says which screen was opened.
    /// </summary>
    public class AllSwordsPageViewedSignal : Signal
    {
        public class Trigger : TriggerBase
        {
        }
    }
    
    public class MySwordsPageViewedSignal : Signal
    {
        public class Trigger : TriggerBase
        {
        }
    }
    
    public class SwordLevelledUpSignal : Signal<Sword>
    {
        public class Trigger : TriggerBase
        {
        }
    }

    public class PlayerJobsPageViewedSignal : Signal
    {
        public class Trigger : TriggerBase
        {
        }
    }
    
    public class AdventureJobsPageViewedSignal : Signal
    {
        public class Trigger : TriggerBase
        {
        }
    }
    
    public class AdventureJobsSwordSelectPageViewedSignal : Signal
    {
        public class Trigger : TriggerBase
        {
        }
    }
    
    public class EpisodesPageViewedSignal : Signal
    {
        public class Trigger : TriggerBase
        {
        }
    }
    
    public class VlogsPageViewedSignal : Signal
    {
        public class Trigger : TriggerBase
        {
        }
    }
    
    /// <summary>
    /// Carries a location id as uint rather than a MapLocation object, unlike
    /// MapLocationExploredSignal.
    /// </summary>
    public class MapLocationViewedSignal : Signal<uint>
    {
        public class Trigger : TriggerBase
        {
        }
    }
    
    /// <summary>
    /// Carries the reward id, not the reward itself.
    /// </summary>
    public class RewardViewedSignal : Signal<uint>
    {
        public class Trigger : TriggerBase
        {
        }
    }
    
    public class InventoryViewedSignal : Signal
    {
        public class Trigger : TriggerBase
        {
        }
    }
    
    public class SetDisplayNameViewedSignal : Signal
    {
        public class Trigger : TriggerBase
        {
        }
    }
    
    public class BuySwordSignal : Signal<Sword>
    {
        public class Trigger : TriggerBase
        {
        }
    }
    
    /// <summary>
    /// The payload is the whole RewardCollection bought, not a single reward.
    /// </summary>
    public class BuyChestSignal : Signal<RewardCollection>
    {
        public class Trigger : TriggerBase
        {
        }
    }
    
    public class SwordUpgradedSignal : Signal<Sword>
    {
        public class Trigger : TriggerBase
        {
        }
    }
    
    /// <summary>
    /// Payload is a string key for the chosen daily reward.
    /// </summary>
    public class DailyRewardSelectedSignal : Signal<string>
    {
        public class Trigger : TriggerBase
        {
        }
    }
    
    /// <summary>
    /// Every signal here needs both BindSignal and BindTrigger; a signal declared but not bound has
    /// no trigger to inject, so adding a signal means adding both lines.
    /// </summary>
    public class InteractionSignalsInstaller : Installer
    {
        public override void InstallBindings()
        {
            // Some signals bound here are declared in other files of this namespace.
            Container.BindSignal<CharacterDetailsViewedSignal>();
            Container.BindTrigger<CharacterDetailsViewedSignal.Trigger>();

            Container.BindSignal<CharacterUnlockedSignal>();
            Container.BindTrigger<CharacterUnlockedSignal.Trigger>();
            
            Container.BindSignal<SwordDetailsViewedSignal>();
            Container.BindTrigger<SwordDetailsViewedSignal.Trigger>();
            
            // SwordLevelledUpSignal and SwordUpgradedSignal are distinct signals, and both are
            // bound.
            Container.BindSignal<SwordLevelledUpSignal>();
            Container.BindTrigger<SwordLevelledUpSignal.Trigger>();

            Container.BindSignal<MapLocationDetailsViewedSignal>();
            Container.BindTrigger<MapLocationDetailsViewedSignal.Trigger>();

            Container.BindSignal<MapLocationItemFoundSignal>();
            Container.BindTrigger<MapLocationItemFoundSignal.Trigger>();

            Container.BindSignal<MapLocationExploredSignal>();
            Container.BindTrigger<MapLocationExploredSignal.Trigger>();
            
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
            
            Container.BindSignal<MapLocationViewedSignal>();
            Container.BindTrigger<MapLocationViewedSignal.Trigger>();
            
            Container.BindSignal<RewardViewedSignal>();
            Container.BindTrigger<RewardViewedSignal.Trigger>();
            
            Container.BindSignal<InventoryViewedSignal>();
            Container.BindTrigger<InventoryViewedSignal.Trigger>();
            
            Container.BindSignal<SetDisplayNameViewedSignal>();
            Container.BindTrigger<SetDisplayNameViewedSignal.Trigger>();
            
            Container.BindSignal<BuySwordSignal>();
            Container.BindTrigger<BuySwordSignal.Trigger>();
            
            Container.BindSignal<BuyChestSignal>();
            Container.BindTrigger<BuyChestSignal.Trigger>();
            
            Container.BindSignal<SwordUpgradedSignal>();
            Container.BindTrigger<SwordUpgradedSignal.Trigger>();
            
            Container.BindSignal<DailyRewardSelectedSignal>();
            Container.BindTrigger<DailyRewardSelectedSignal.Trigger>();
        }
    }
}
