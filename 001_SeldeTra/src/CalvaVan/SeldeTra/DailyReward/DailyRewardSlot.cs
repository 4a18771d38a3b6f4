/*
 * Moves a reward slot between its home position, a shared center slot and a side position, using
 * 0.3 s InOutBack tweens. Each move returns a promise that resolves when the position tween
 * completes.
 */
using DG.Tweening;
using RSG;
using UnityEngine;

namespace CalvaVan.SeldeTra.DailyReward
{
	public class DailyRewardSlot : MonoBehaviour
	{
		[SerializeField] private RectTransform _centerSlot;

		private RectTransform _rectTransform;
		private Vector3 _startPos;
		private Vector3 _startScale;
		private Vector2 _outPos;

		private void OnEnable()
		{
			_rectTransform = transform as RectTransform;
		}

		private void Start()
		{
			// Home values are read in Start, after OnEnable has cached the RectTransform.
			_startPos = _rectTransform.anchoredPosition;
			_outPos = _rectTransform.anchoredPosition;
			// Scales x away from the anchor origin: x = -200 becomes -750, while a slot at x = 0
			// would not move out.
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
			Tween(_outPos, _startScale, promise.Resolve);
			
			return promise;
		}

		private void Tween(Vector2 pos, Vector3 scale, System.Action done)
		{
			_rectTransform.DOScale(scale, 0.3f).SetEase(Ease.InOutBack).SetId(this);
			// Only the position tween resolves the promise; scale uses the same duration, so both
			// end together.
			_rectTransform.DOAnchorPos(pos, 0.3f)
				.SetEase(Ease.InOutBack)
				.OnComplete(()=>done())
				.SetId(this);

		}
	}
}
