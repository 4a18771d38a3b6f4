/*
 * Runs the sword reward sequence. It derives the previous and current level from the player's
 * stored XP and the XP just gained, then fires the upgraded signal. Next it drives the main view
 * through ApplySword and the transition-in, and adds a fuse animation when XP grew. The returned
 * promise is separate from that chain and only Quit resolves it, after the view has faded out.
 * _showSequence is replaced on each call.
 */
using Common;
using Common.Content;
using Common.Repositories;
using Common.Signals;
using Common.User;
using static GalnoRex.EventsResponseVO.Event;
using CalvaVan.Utils;
using RSG;
using Temple;
using UnityEngine;
using Zenject;

namespace SeldeTra.RewardsApp
{
    public class SwordAnimationsController : MonoBehaviour
    {
        private Promise _showSequence;

        /// <summary>
        /// Fractional levels: the integer part is the level number and the fraction is the progress
        /// towards the next one.
        /// </summary>
        private float _previousLevel;
        private float _currentLevel;
        private int _currentXp;
        private int _previousXp;

        [Inject] private SwordAnimationsMainView _mainView;
        [Inject] private SwordRepository _swordRepository;
        [Inject] private PlayerController _playerController;
        [Inject] private AdController _adController;
        [Inject] private SwordUpgradedSignal.Trigger _swordUpgradedTrigger;
        [Inject] private SwordFusedSignal.Trigger _swordFusedTrigger;

        public IPromise Show(SwordUnlockData sword)
        {
            return ShowSword(sword.swordId, sword.amount);
        }

        public IPromise ShowSword(uint id, int amount)
        {
            _showSequence = new Promise();

            var newSword = _swordRepository.GetSwordById(id);
            CheckLevel(id, amount);
            _swordUpgradedTrigger.Fire(newSword);
            // The level text starts at the whole previous level, e.g. 3 for 3.4.
            _mainView.ApplySword(newSword, Mathf.FloorToInt(_previousLevel))
                .Then(() => _mainView.ShowTransitionIn(false, _previousLevel, _currentLevel))
                .Then(() =>
                {
                    // False on a first unlock, because CheckLevel then makes previous and current
                    // XP equal.
                    if (_currentXp > _previousXp)
                    {
                        _swordFusedTrigger.Fire(newSword);
                        return _mainView.ShowFuse(_previousLevel, _currentLevel);
                    }
                    return Promise.Resolved();
                })
                .Finally(Quit);
            return _showSequence;
        }
        

        private void CheckLevel(uint swordId, int gainedXp)
        {
            var xpToAdd = gainedXp;
            _currentXp = _playerController.GetXpOfSword(swordId);
            // Stored XP already includes the gain; e.g. stored 150 and gained 50 give a previous
            // XP of 100.
            _previousXp = _currentXp - xpToAdd;
            // When the gain is the whole stored XP, e.g. 50 of 50, the previous XP becomes 50
            // rather than 0, so previous equals current.
            if (_previousXp == 0) _previousXp = gainedXp;

            // The previous level never shows below 1.
            _previousLevel = Mathf.Max(1f, XpUtils.SwordLevelFromXp(_previousXp));
            _currentLevel = XpUtils.SwordLevelFromXp(_currentXp);

            Debug.LogFormat("xp to add:{0}, currentXp:{1}, previousXp:{2}, previousLevel:{3}, currentLevel{4}",
                xpToAdd, _currentXp, _previousXp, _previousLevel, _currentLevel);
        }
        
        private void Quit()
        {
            // Ignores the call once the sequence is no longer pending, so a second call cannot
            // resolve it twice.
            if (_showSequence == null || _showSequence.CurState != PromiseState.Pending)
            {
                return;
            }
            
            // If the view has been destroyed, resolves right away and skips the fade.
            if (_mainView == null)
            {
                _showSequence.Resolve();
                return;
            }
            _mainView.Hide().Done(()=>
            {
                _showSequence.Resolve();
            });
        }
    }
}
