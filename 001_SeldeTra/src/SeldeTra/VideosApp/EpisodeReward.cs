/*
 * One reward icon per reward combination of an episode. Its index is 1 for a single sword reward,
 * 2 for a single character video, episode or story reward, and 0 otherwise, including combinations
 * with several rewards. The sprite comes from the unlocked array if the player was rewarded for
 * this combination, so both arrays need at least three entries.
 */
using GalnoRex.Content;
using Common.User;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace SeldeTra.VideosApp {
  public class EpisodeReward : MonoBehaviour {

    [SerializeField] private Image _icon;
    [SerializeField] private Sprite[] _iconsUnlocked;
    [SerializeField] private Sprite[] _iconsLocked;

    private PlayerController _playerController;
    private uint _videoId;

    [Inject]
    private void Construct(uint videoId, VideoVO.RewardCombination rewardCombination, PlayerController playerController)
    {
      _playerController = playerController;
      _videoId = videoId;
      int id = 0;
      if (rewardCombination.rewards.Count == 1) {
        switch (rewardCombination.rewards[0].type) {
          case ContentType.sword:
            id = 1;
            break;
          case ContentType.character_video:
          case ContentType.episode:
          case ContentType.story:
            id = 2;
            break;
        }
      }
     
      _icon.sprite = _playerController.IsVideoCombinationRewarded(_videoId, rewardCombination.combination) ? _iconsUnlocked[id] : _iconsLocked[id];
    }

    public class Factory : Factory<uint, VideoVO.RewardCombination, EpisodeReward> { }
  }
}
