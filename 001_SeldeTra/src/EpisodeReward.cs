/*
 * Chooses a reward icon for one reward combination of a video. It picks an icon slot from what the
 * combination contains, then uses the locked or unlocked sprite set depending on whether the
 * player already got that combination for this video.
 */
using GalnoRex.Content;
using GalnoRex.Content.VideoVO;
using CalvaVan.Common.User;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

public class EpisodeReward : MonoBehaviour
{
	[SerializeField] private Image _icon;
	[SerializeField] private Sprite[] _iconsUnlocked;
	[SerializeField] private Sprite[] _iconsLocked;

	private PlayerController _playerController;
	private uint _videoId;

	public class Factory : Factory<uint, RewardCombination, EpisodeReward>
	{
	}

	[Inject]
	private void Construct(uint videoId, RewardCombination rewardCombination, PlayerController playerController)
	{
		_playerController = playerController;
		_videoId = videoId;

		// Slot 0 is the default. A combination with only one sword reward gets slot 1, and one
		// with only a character_video, episode or story reward gets slot 2. Combinations with more
		// than one reward, or other types, stay at 0.
		var iconId = 0;
		var singleCombination = rewardCombination.rewards.Count == 1;

		if (singleCombination)
		{
			switch (rewardCombination.rewards[0].type)
			{
				case ContentType.sword:
				{
					iconId = 1;
					break;
				}
				case ContentType.character_video:
				case ContentType.episode:
				case ContentType.story:
				{
					iconId = 2;
					break;
				}
			}
		}

		// Both sprite arrays need at least three entries, because slots 0 to 2 are indexed
		// directly.
		_icon.sprite = _playerController.IsVideoCombinationRewarded(_videoId, rewardCombination.combination)
			? _iconsUnlocked[iconId]
			: _iconsLocked[iconId];
	}
}
