/*
 * Shows how far the player's daily streak is toward the big reward, using a fill bar, one dot per
 * day and a localized days-left text. The number of days is the length of the dot array. The
 * streak is the player's daily reward step minus one. Both are read once, in Start.
 */
using Common.User;
using DG.Tweening;
using Localization;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace SeldeTra.DailyRewardApp
{
	public class DailyRewardProgress : MonoBehaviour
    {
        [SerializeField]
        private RectTransform _chest;
        [SerializeField]
        private float _tweenTime;
        [SerializeField]
        private float _delay;
        [SerializeField]
        private Image _rewardProgressFill;
        [SerializeField]
        private TMP_Text _rewardProgressText;

        [SerializeField]
        private GameObject[] _dotsCompleteIndicators;

        private int _daysConsecutive = 0;
	    private int _dayAmount = 0;

        [Inject]
        private PlayerController _playerController;

        [Inject]
        private Localizer _localizer;

		private void Start()
        {
		    _dayAmount = _dotsCompleteIndicators.Length;
            // With 7 dots and step 4 this gives 3 days, a fill of 3/7 and 4 days left; step 8
            // gives a full bar and the ready text.
            _daysConsecutive = _playerController.GetDailyRewardStep() - 1;
			var fillAmount = (float)_daysConsecutive / _dayAmount;
			var differenceToReward = _dayAmount - _daysConsecutive;

		    TweenDots(fillAmount);

            // The duration scales with the fill, so a shorter streak fills faster while the bar
            // moves at the same speed.
            _rewardProgressFill.DOFillAmount(end: fillAmount, duration: _tweenTime * fillAmount).SetDelay(_delay);
		    switch (differenceToReward)
		    {
		        case 0:
		            _rewardProgressText.text = _localizer["dailyreward_big_reward_ready"];
		            break;
		        case 1:
		            _rewardProgressText.text = _localizer["dailyreward_big_reward_one_day_left"];
		            break;
		        default:
		            _rewardProgressText.text =
		                _localizer["dailyreward_big_reward_days_left"].WithParam("daysLeft", differenceToReward);
		            break;
		    }
        }

	    private void TweenDots(float fillAmount)
	    {
            _dotsCompleteIndicators[0].transform.DOScale(Vector3.one, 0.5f).SetDelay(_delay).SetEase(Ease.OutBack);

            if (_daysConsecutive == 0)
                return;
             for (int i = 1; i <= _daysConsecutive; i++)
            {
                // Stops at the end of the dot array when the streak is longer than the number of
                // dots.
                if (i >= _dotsCompleteIndicators.Length)
                    break;

                // Dot i pops when the fill reaches i of the streak days. With _delay 0.5,
                // _tweenTime 2 and a fill of 3/7 over 3 days, the dots start at about 0.79, 1.07
                // and 1.36 s, and the last one matches the end of the fill.
                var delay = _delay + (fillAmount / _daysConsecutive) * i * _tweenTime ;


                _dotsCompleteIndicators[i].transform.DOScale(Vector3.one, 0.5f).SetDelay(delay).SetEase(Ease.OutBack);
            }
        }
	}
}
