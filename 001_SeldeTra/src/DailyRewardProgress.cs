/*
 * Shows progress toward the big daily reward. Completed days are the player's reward step minus
 * one; the fill bar tweens to completed days over dot count, the dots pop in one after another,
 * and the text counts the remaining days.
 */
using DG.Tweening;
using CalvaVan.Common;
using CalvaVan.Common.User;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

public class DailyRewardProgress : MonoBehaviour
{
	[SerializeField] private RectTransform _chest;
	[SerializeField] private float _tweenTime;
	[SerializeField] private float _delay;
	[SerializeField] private Image _rewardProgressFill;
	[SerializeField] private TMP_Text _rewardProgressText;

	[SerializeField] private GameObject[] _dotsCompleteIndicators;

	private int _daysConsecutive;
	private int _dayAmount;

	private PlayerController _playerController;

	[Inject]
	private void Construct(PlayerController playerController)
	{
		_playerController = playerController;
	}
	private void Start()
	{
		_dayAmount = _dotsCompleteIndicators.Length;
		_daysConsecutive = _playerController.GetDailyRewardStep() - 1;
		// For example, step 3 with 7 dots gives 2 completed days, a fill of 2/7 ≈ 0.29 and 5 days
		// left.
		var fillamount = ((float) _daysConsecutive / (float) _dayAmount);
		
		var daysLeft = _dayAmount - _daysConsecutive;
		
		TweenDots(fillamount);
	
		// Duration scales with the fill amount, so the bar moves at the same rate whatever the
		// progress.
		_rewardProgressFill.DOFillAmount(fillamount, _tweenTime * fillamount).SetDelay(_delay);

		switch (daysLeft)
		{
			case 0:
				_rewardProgressText.text = $"Your Big Reward is Ready!";
				break;
			case 1:
				_rewardProgressText.text = $"1 day until your Big Reward";
				break;
			default:
				_rewardProgressText.text = $"{daysLeft} days until your Big Reward";
				break;
		}
	}

	private void TweenDots(float fillAmount)
	{
		// The first dot always appears, even when no days are complete.
		_dotsCompleteIndicators[0].transform.DOScale(Vector3.one, 0.5f).SetDelay(_delay).SetEase(Ease.OutBack);
		
		if(_daysConsecutive == 0)
			return;

		for (int i = 1; i <= _daysConsecutive; i++)
		{
			// Stops at the last dot when the completed days exceed the number of dots.
			if (i >= _dotsCompleteIndicators.Length)
			{
				return;
			}
			// fillAmount / _daysConsecutive equals 1 / dot count, so dot i appears after i ×
			// _tweenTime / dot count, around when the bar reaches it.
			var delay = _delay + (fillAmount / _daysConsecutive) * i * _tweenTime;
			
			_dotsCompleteIndicators[i].transform.DOScale(Vector3.one, 0.5f).SetDelay(delay).SetEase(Ease.OutBack);
		}
		
	}


}
