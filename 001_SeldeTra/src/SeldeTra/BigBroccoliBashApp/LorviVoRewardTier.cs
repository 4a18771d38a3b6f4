/*
 * Fills one reward-tier row. It formats the tier's threshold into the info text, switches to the
 * completed colour and banner when the given value reaches that threshold, and parents a built
 * object for each reward into the content area.
 */
using static GalnoRex.Content.CommunityGameVO;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace SeldeTra.BigBroccoliBashApp
{
	public class LorviVoRewardTier : MonoBehaviour
	{
		[SerializeField] private RectTransform _rewardContent = null;

		[SerializeField] private GameObject[] _trunks = null;

		private LorviVoRewards _rewardController;

		[SerializeField] private Image _bannerImage = null;
		[SerializeField] private Sprite _completedBannerSprite = null;

		[SerializeField] private TextMeshProUGUI _infoText = null;
		[SerializeField] private Image _iconImage = null;
		[SerializeField] private Color _completedColor = new Color();

		public void CreateTier(LorviVoRewards lorviVoRewards, RewardsInfo rewardinfo, float threshold)
		{
			_rewardController = lorviVoRewards;
			// The text already set on the label serves as the format template, with the threshold
			// inserted at its placeholder.
			_infoText.text = string.Format(_infoText.text, rewardinfo.threshold);

			if (rewardinfo.threshold <= threshold)
			{
				_iconImage.color = _infoText.color = _completedColor;
				_bannerImage.sprite = _completedBannerSprite;
			}

			CreateRewards(rewardinfo.rewards);
		}

		private void CreateRewards(System.Collections.Generic.List<Reward> rewards)
		{
			for (int i = 0; i < rewards.Count; i++)
			{
				GameObject reward = _rewardController.GetReward(rewards[i]);
				if (reward != null)
				{
					// Passing false keeps the reward's local layout values rather than its world
					// position.
					reward.transform.SetParent(_rewardContent, false);
				}
			}

			for (int i = 0; i < _trunks.Length; i++)
			{
				// Shows one trunk per reward; with two rewards only the first two trunks are
				// active.
				_trunks[i].SetActive(i < rewards.Count);
			}
		}
	}
}
