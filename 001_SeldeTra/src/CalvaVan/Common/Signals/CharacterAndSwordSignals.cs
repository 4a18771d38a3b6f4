/*
 * Declares Zenject signals for sword and reward events, each with a nested Trigger that fires it,
 * and an installer that registers them together with the player and adventure job signals.
 * Anything that injects a Trigger can fire its signal, and every subscriber to that signal
 * receives the payload. InstallBindings must run in a container before any of these signals or
 * triggers can be injected from it.
 */
using Common.Content;
using UnityEngine.Scripting;
using Zenject;

namespace Common.Signals
{
    public class SwordLevelledUpSignal : Signal<Sword>
    {
        public class Trigger : TriggerBase
        {
        }
    }

    /// <summary>
    /// Unlike the sword signals, this one carries a bare uint payload rather than a content object.
    /// </summary>
    public class RewardViewedSignal : Signal<uint>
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
    /// Fired when a rewarded sword the player already owns gains xp (the fuse animation).
    /// </summary>
    public class SwordFusedSignal : Signal<Sword>
    {
        public class Trigger : TriggerBase
        {
        }
    }

    public class InteractionSignalsInstaller : Installer
    {
        /// <summary>
        /// Each signal is bound next to its own nested Trigger. Binding only one side of a pair
        /// means the other cannot be injected.
        /// </summary>
        public override void InstallBindings()
        {
            Container.BindSignal<SwordLevelledUpSignal>();
            Container.BindTrigger<SwordLevelledUpSignal.Trigger>();
            Container.BindSignal<SwordFusedSignal>();
            Container.BindTrigger<SwordFusedSignal.Trigger>();

            Container.BindSignal<PlayerJobsUpdatedSignal>();
            Container.BindTrigger<PlayerJobsUpdatedSignal.Trigger>();
            Container.BindSignal<PlayerJobStartedSignal>();
            Container.BindTrigger<PlayerJobStartedSignal.Trigger>();
            Container.BindSignal<PlayerJobCompletedSignal>();
            Container.BindTrigger<PlayerJobCompletedSignal.Trigger>();
            Container.BindSignal<AdventureJobStartedSignal>();
            Container.BindTrigger<AdventureJobStartedSignal.Trigger>();
            Container.BindSignal<AdventureJobCompletedSignal>();
            Container.BindTrigger<AdventureJobCompletedSignal.Trigger>();
            
            Container.BindSignal<RewardViewedSignal>();
            Container.BindTrigger<RewardViewedSignal.Trigger>();
            
            Container.BindSignal<SwordUpgradedSignal>();
            Container.BindTrigger<SwordUpgradedSignal.Trigger>();
        }
    }
}
