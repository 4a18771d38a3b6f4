using System;
using Common.Content;
using RSG;

namespace SeldeTra.Tutorial.Sequences
{
    /// <summary>
    /// The intro's waits for player actions, each a step promise that Stop can cancel.
    /// </summary>
    public partial class IntroTutorialSequence
    {
        /// <summary>
        /// Resolves with the id of the first player job started after the step begins.
        /// </summary>
        private IPromise<uint> WaitForJobStarted()
        {
            Promise<uint> p = GetStepPromise<uint>();
            Action<uint> action = id => p.Resolve(id);

            _playerJobStartedSignal.Event += action;
            p.Finally(() => _playerJobStartedSignal.Event -= action);
            return p;
        }

        private IPromise<Sword> WaitForSwordDetailsViewed()
        {
            Promise<Sword> p = GetStepPromise<Sword>();
            Action<Sword> action = sword => p.Resolve(sword);

            _swordDetailsViewedSignal.Event += action;
            p.Finally(() => _swordDetailsViewedSignal.Event -= action);
            return p;
        }

        /// <summary>
        /// Resolves with the id of the first reward shown after the step begins.
        /// </summary>
        private IPromise<uint> WaitForRewardViewed()
        {
            Promise<uint> p = GetStepPromise<uint>();
            Action<uint> action = id => p.Resolve(id);

            _rewardViewedSignal.Event += action;
            p.Finally(() => _rewardViewedSignal.Event -= action);
            return p;
        }
    }
}
