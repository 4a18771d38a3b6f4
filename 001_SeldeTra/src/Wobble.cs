/*
 * A tappable slime on the daily reward screen. On enable it drops from 1200 units above its
 * resting spot and becomes interactable when it lands. A tap plays a sound and the Tap animation,
 * then hands the slime to the main view's PickReward. TweenPosition only triggers the Jump
 * animation, while TweenJump moves it between its resting and target positions.
 */
using DG.Tweening;
using CalvaVan.SeldeTra.DailyReward;
using UnityEngine;
using UnityEngine.EventSystems;
using Zenject;

public class Wobble : MonoBehaviour, IPointerClickHandler
{
	[SerializeField] private Animator _animator;
	[SerializeField] private Vector3 _targetPosition;
	[SerializeField] private AudioClip _clickSound;
	
	private Vector3 _defaultPosition;

	private DailyRewardMainView _mainView;
	private SoundManager _soundManager;
	
	public bool Interactable { get; set; }

	public int RewardItemIndex { get; set; }

	/// <summary>
	/// Squared distance under 1 counts as arrived; the main view polls these to know when tweens
	/// are done.
	/// </summary>
	public bool IsOnDefaultPos => Vector3.SqrMagnitude(transform.localPosition - _defaultPosition) < 1f;
	public bool IsOnTargetPos => Vector3.SqrMagnitude(transform.localPosition - _targetPosition) < 1f;

	[Inject]
	private void Construct(DailyRewardMainView mainView, SoundManager soundManager)
	{
		_mainView = mainView;
		_soundManager = soundManager;
	}

	private void OnEnable()
	{
		// The resting position is captured before the drop offset is added.
		_defaultPosition = transform.localPosition;
		_animator.SetFloat("Offset", Random.value);
		_animator.SetTrigger("Fall");

		var duration = Random.Range(.7f, 1.2f);
		transform.localPosition = transform.localPosition + 1200f * Vector3.up;
		transform.DOLocalMove(_defaultPosition, duration)
			.SetEase(Ease.InCubic)
			.SetDelay(.5f)
			.OnComplete(OnIntroComplete);
	}

	public void OnPointerClick(PointerEventData eventData)
	{
		if (!Interactable)
		{
			return;
		}
		
		if (_clickSound != null)
		{
			_soundManager.PlaySfx(_clickSound, 1f);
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
		// Anywhere other than the target, including mid-move, heads for the target; at the target
		// it heads home.
		var target = IsOnTargetPos ? _defaultPosition : _targetPosition;
		
		transform.DOLocalMove(target, .3f)
			.SetEase(Ease.Linear)
			.OnComplete(() => { _animator.SetTrigger("Land"); });
	}

	private void OnIntroComplete()
	{
		_animator.SetTrigger("Land");
		Interactable = true;
	}
}
