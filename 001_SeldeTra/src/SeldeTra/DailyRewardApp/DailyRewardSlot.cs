/*
 * Moves one reward slot between three poses, each wrapped in a promise: its original place, a
 * shared center slot and an off-screen point.
 */
using RSG;
using DG.Tweening;
using UnityEngine;

namespace SeldeTra.DailyRewardApp
{
	public class DailyRewardSlot : MonoBehaviour
	{
		[SerializeField]
		private RectTransform _centerSlot;

		private RectTransform _rectTransform;
		private Vector3 _startPos;
		private Vector3 _startScale;
		private Vector2 _outPos;

		private void OnEnable()
		{
			// Cached in OnEnable because Start and every tween method read it.
			_rectTransform = transform as RectTransform;
		}

		private void Start()
		{
			_startPos = _rectTransform.anchoredPosition;
			// Only x is pushed outward, so the slot leaves sideways at its original height.
			_outPos = _rectTransform.anchoredPosition;
			//The UI space gets stretched on bigger devices, to make sure the rewardslots are off-screen, we multiply with 3.75
			_outPos.x *= 3.75f;
			_startScale = _rectTransform.localScale;
		}

		public IPromise TweenToSlot()
		{
			var promise = new Promise();
			Tween(_startPos, _startScale, promise.Resolve);
			return promise;
		}

		public IPromise TweenToCenter()
		{
			var promise = new Promise();
			Tween(_centerSlot.anchoredPosition, _centerSlot.localScale, promise.Resolve);
			return promise;
		}

		public IPromise TweenOut()
		{
			var promise = new Promise();
			// Flies out at its original scale, unlike the center pose, which also takes the center
			// slot's scale.
			Tween(_outPos, _startScale, promise.Resolve);
		    return promise;
		}

	    void Tween(Vector2 pos, Vector3 scale, System.Action done)
		{
			// Scale and position both run for 0.3 s, and the promise resolves when the position
			// tween completes; SetId(this) tags both tweens with this slot.
			_rectTransform
				.DOScale(scale, 0.3f)
				.SetEase(Ease.InOutBack)
				.SetId(this);

			_rectTransform
				.DOAnchorPos(pos, 0.3f)
				.SetEase(Ease.InOutBack)
				.OnComplete(() => done())
				.SetId(this);
		}
	}
}
