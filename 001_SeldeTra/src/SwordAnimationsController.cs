/*
 * Runs the full sword-reward sequence on SwordAnimationsMainView and returns a promise for its
 * end. ShowSword first works out the previous and current fractional levels from the player's XP.
 * It then chains ApplySword and ShowTransitionIn, and runs ShowFuse only when the XP grew.
 * Finally, Quit hides the view and resolves the stored _showSequence, which is the promise callers
 * receive. That promise settles once the chain finishes, whether it succeeded or failed.
 */
using CalvaVan.SeldeTra.SwordCollectionApp;
using CalvaVan.Common;
using CalvaVan.Common.User;
using CalvaVan.Utils;
using RSG;
using UnityEngine;
using Zenject;

public class SwordAnimationsController : MonoBehaviour
{
    SwordAnimationsMainView _mainView;

    private Promise _showSequence;

    private float _previousLevel;
    private float _currentLevel;
    private int _currentXp;
    private int _previousXp;

    private SwordRepository _swordRepository;
    PlayerController _playerController;

    [Inject]
    void Construct(SwordAnimationsMainView mainView, SwordRepository swordRepository, PlayerController playerController)
    {
        this._mainView = mainView;
        this._swordRepository = swordRepository;
        this._playerController = playerController;
    }

    public IPromise Show(GalnoRex.EventsResponseVO.Event.SwordUnlockData sword)
    {
        return ShowSword(sword.swordId, sword.amount);
    }

    public IPromise ShowSword(uint id, int amount)
    {
        // Each call creates a new promise here, overwriting the one from any earlier call.
        _showSequence = new Promise();

        var sword = _swordRepository.GetSwordById(id);
        // CheckLevel must run first because it sets the XP and level fields that the chain reads.
        CheckLevel(id, amount);
        _mainView.ApplySword(sword, Mathf.FloorToInt(_previousLevel))
            .Then(() => _mainView.ShowTransitionIn(false, _previousLevel, _currentLevel))
            .Then(() =>
            {
                // With an amount of 0, current and previous XP are equal, so the fuse step is
                // skipped.
                if (_currentXp > _previousXp)
                    return _mainView.ShowFuse(_previousLevel, _currentLevel);

                return Promise.Resolved();
            })
            .Finally(Quit);
        
        return _showSequence;
    }

    /// <summary>
    /// Worked example: with 120 XP now and 20 gained, previous XP is 100. With 20 XP now and 20
    /// gained, previous XP would be 0, so it is set to 20. That equals the current XP, so no fuse
    /// plays.
    /// </summary>
    private void CheckLevel(uint swordId, int gainedXp)
    {
        int xpToAdd = gainedXp;

        _currentXp = _playerController.GetXpOfSword(swordId);
        _previousXp = _currentXp - xpToAdd;

        if (_previousXp == 0)
        {
            _previousXp = gainedXp;
        }
        
        // The previous level is never shown below 1.0.
        _previousLevel = Mathf.Max(1.0f, XpUtils.SwordLevelFromXp(_previousXp));
        _currentLevel = XpUtils.SwordLevelFromXp(_currentXp);

        Debug.LogFormat("xp to add:{0}, currentXp:{1}, previousXp:{2}, previousLevel:{3}, currentLevel{4}", xpToAdd, _currentXp, _previousXp, _previousLevel, _currentLevel);
    }
    
    void Quit()
    {
        // Returning early when the promise has already settled means a second Quit cannot resolve
        // it again.
        if (_showSequence == null || _showSequence.CurState != PromiseState.Pending) return;

        // If the view has been destroyed, the sequence resolves without trying to hide it.
        if (_mainView == null)
        {
            _showSequence.Resolve();
            return;
        }

        _mainView.Hide().Done(() => _showSequence.Resolve());
    }
}
