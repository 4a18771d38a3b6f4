/*
 * A tappable creature that drops into place when enabled and moves between its resting and target
 * positions. When interaction is allowed, it passes a tap to the daily reward main view. The
 * animator triggers Fall, Land, Tap and Jump drive the visuals, while DOTween moves the transform.
 */
using UnityEngine.EventSystems;
using DG.Tweening;
using UnityEngine;
using Zenject;

namespace SeldeTra.DailyRewardApp
{
    public class Wobble : MonoBehaviour, IPointerClickHandler
    {
        [SerializeField]
        private Animator _animator;
        [SerializeField]
        private Vector3 _targetPosition;
        [SerializeField]
        private AudioClip _clickSound;

        private Vector3 _defaultPosition;

        private DailyRewardMainView _mainView;
        private SoundManager _soundManager;

        public bool Interactable { get; set; }
        public int RewardItemIndex { get; set; }

        public bool IsOnDefaultPos
        {
            // A squared distance under 1 means the wobble is within one local unit of its resting
            // point; IsOnTargetPos uses the same test.
            get { return Vector3.SqrMagnitude(transform.localPosition - _defaultPosition) < 1; }
        }

        public bool IsOnTargetPos
        {
            get { return Vector3.SqrMagnitude(transform.localPosition - _targetPosition) < 1; }
        }

        [Inject]
        private void Construct(DailyRewardMainView mainView, SoundManager soundManager)
        {
            _mainView = mainView;
            _soundManager = soundManager;
        }

        private void OnEnable()
        {
            // Records the scene position as home before moving away from it. The wobble then
            // starts 1200 units above and falls back over 0.7 to 1.2 s after a 0.5 s delay, with a
            // random animator offset so the wobbles do not move in step.
            _defaultPosition = transform.localPosition;
            _animator.SetFloat("Offset", Random.value);
            _animator.SetTrigger("Fall");

            var duration = Random.Range(0.7f, 1.2f);
            transform.localPosition += Vector3.up * 1200;
            transform.DOLocalMove(_defaultPosition, duration).SetEase(Ease.InCubic).OnComplete(OnIntroComplete).SetDelay(0.5f);
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            // Taps are ignored until the main view enables interaction.
            if (!Interactable)
                return;

            if (_clickSound != null)
            {
                _soundManager.PlaySfx(_clickSound);
            }

            _animator.SetTrigger("Tap");
            _mainView.PickReward(this);
        }

        public void TweenPosition()
        {
            _animator.SetTrigger("Jump");
        }

        public void TweenJump()
        {
            // A toggle: from the target it returns home, and from anywhere else it goes to the
            // target.
            var newPosition = IsOnTargetPos ? _defaultPosition : _targetPosition;
            transform.DOLocalMove(newPosition, duration: 0.3f).SetEase(Ease.Linear).OnComplete(() => _animator.SetTrigger("Land"));
        }

        private void OnIntroComplete()
        {
            _animator.SetTrigger("Land");
        }
    }
}
