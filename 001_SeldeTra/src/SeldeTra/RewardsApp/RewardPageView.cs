/*
 * Plays a reward reveal and returns a promise that resolves once the item animation has left its
 * ItemObtained state. Show puts the reward object into the emptied container, restarts the item
 * animation and enables skipping. Collect fires the CollectItem trigger and disables the skip
 * button. Collection starts either from the button or from a six-second delayed call, and both
 * paths run the same Collect.
 */
using DG.Tweening;
using CalvaVan.Utils;
using RSG;
using Temple;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace SeldeTra.RewardsApp
{
    public class RewardPageView : MonoBehaviour
    {
        [SerializeField] private Animator _itemAnimator;
        [SerializeField] private Transform _container;
        [SerializeField] private Button _skipButton;

        private readonly int _collectItemTrigger = Animator.StringToHash("CollectItem");
        private readonly int _itemObtainedState = Animator.StringToHash("Base Layer.ItemObtained");

        private Promise _rewardPromise;
        private Promise _swordPromise;
        // Injects
        private IPromiseTimer _promiseTimer;

        [Inject]
        private void Construct(IPromiseTimer promiseTimer)
        {
            _promiseTimer = promiseTimer;
            _skipButton.onClick.AddListener(Collect);
        }

        public IPromise Show(GameObject reward)
        {
            // Clears any earlier reward so the container only holds the one being shown.
            _container.DestroyAllChildren();
            reward.transform.SetParent(_container, false);
            // Restarts the default state on layer 0, so a reused page replays from the beginning.
            _itemAnimator.Play(0);
            _skipButton.interactable = true;
            
            DOVirtual.DelayedCall(6f, Collect).SetId(this);//Delayed call if not skipped

            var p = _promiseTimer.WaitUntil(_ => _itemAnimator.HasStateEnded(_itemObtainedState, 0));
            // Kills the pending six-second call by its id, so Collect cannot fire after the reveal
            // has finished.
            p.Done(() => DOTween.Kill(this));
            return p;
        }

        private void Collect()
        {
            _itemAnimator.SetTrigger(_collectItemTrigger);
            _skipButton.interactable = false;
        }
    }
}
