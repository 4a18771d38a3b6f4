/*
 * Shows one reward item on the shared reward page. Show replaces whatever the container held,
 * restarts the item animator, and arms an automatic collect after 6 seconds. The skip button
 * triggers the same collect sooner. The returned promise resolves once the animator has left its
 * ItemObtained state.
 */
namespace SeldeTra.RewardOverlay
{
    using CalvaVan.Utils;
    using RSG;
    using UnityEngine;
    using UnityEngine.UI;
    using Zenject;
    using DG.Tweening;

    public class RewardPageView : MonoBehaviour
    {
        [SerializeField]
        Animator _itemAnimator;

        [SerializeField]
        Transform _container;

        [SerializeField]
        Button _skipButton;

        Promise _rewardPromise;
        Promise _swordPromise;
        IPromiseTimer _promiseTimer;

        readonly int _collectItemTrigger = Animator.StringToHash("CollectItem");
        readonly int _itemObtainedState = Animator.StringToHash("Base Layer.ItemObtained");
        
        [Inject]
        void Construct(IPromiseTimer promiseTimer)
        {
            _promiseTimer = promiseTimer;

            _skipButton.onClick.AddListener(Collect);
        }

        public IPromise Show(GameObject reward)
        {
            // Earlier rewards are destroyed so the container only ever holds the current one.
            _container.DestroyAllChildren();
            // Passing false keeps the reward's local position and scale relative to the container
            // instead of its world placement.
            reward.transform.SetParent(_container, false);

            _itemAnimator.Play(0);

            _skipButton.interactable = true;
            // This delayed call collects automatically if the user does not press skip. It is
            // tagged with this view so that Kill can cancel it.
            DOVirtual.DelayedCall(6f, Collect).SetId(this);

            // The promise timer checks this condition on each update, watching layer 0 of the
            // animator.
            var promise = _promiseTimer.WaitUntil(i => _itemAnimator.HasStateEnded(_itemObtainedState, 0));
            // If the state ends before 6 seconds, for example after skip, this kills the pending
            // automatic collect so it does not fire on the next reward.
            promise.Done(() => DOTween.Kill(this));
            return promise;
        }

        void Collect()
        {
            // The skip button is disabled after use, so repeated presses or the timer do not set
            // the trigger again.
            _itemAnimator.SetTrigger(_collectItemTrigger);
            _skipButton.interactable = false;
        }
    }
}
