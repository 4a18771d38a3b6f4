/*
 * Builds two reward ladders for a community game and creates reward visuals on request. One ladder
 * is keyed on total score and the other on play count. CreateRewards calls CreateTiers once per
 * ladder, and each tier prefab receives this component so it can ask GetReward for its entries.
 * GetReward turns a reward's type string into one of three things: a text-labelled prefab, a chest
 * prefab chosen by level, or the sword prefab whose RawImage the injected spinner fills from an
 * image URL. Each ladder's pointer is placed one frame after its tiers are parented.
 */
using System;
using System.Collections;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Zenject;
using CalvaVan.Common;
using CalvaVan.Utils;
using static GalnoRex.Content.CommunityGameVO;

public class LorviVoRewards : MonoBehaviour {
  [SerializeField]
  private RectTransform _distanceContent;
  [SerializeField]
  private RectTransform _playsContent;
  [SerializeField]
  private RectTransform _distancePointer;
  [SerializeField]
  private RectTransform _playsPointer;

  [Space(10)]
  [SerializeField]
  private LorviVoRewardTier _distanceTierPrefab;
  [SerializeField]
  private LorviVoRewardTier _playsTierPrefab;

  [Space(10)]
  [SerializeField]
  private GameObject _creditRewardPrefab;
  [SerializeField]
  private GameObject _bronzeChestRewardPrefab;
  [SerializeField]
  private GameObject _silverChestRewardPrefab;
  [SerializeField]
  private GameObject _goldChestRewardPrefab;
  [SerializeField]
  private GameObject _swordPrefab;

  private ImageDownloadSpinner _downloadSpinner;
  private SwordRepository _swordRepository;
  private CharacterRepository _characterRepository;
  private VideoRepository _videoRepository;
  private VlogRepository _vlogRepository;

  [Inject]
  private void Construct(ImageDownloadSpinner downloadSpinner, SwordRepository swordRepository, CharacterRepository characterRepository, VideoRepository videoRepository, VlogRepository vlogRepository) {
    _downloadSpinner = downloadSpinner;
    _swordRepository = swordRepository;
    _characterRepository = characterRepository;
    _videoRepository = videoRepository;
    _vlogRepository = vlogRepository;
  }
  
  /// <summary>
  /// totalScore is compared against the RewardsPoints thresholds and totalPlays against the
  /// RewardsPlays thresholds.
  /// </summary>
  public void CreateRewards(CommunityGame game, int totalScore, int totalPlays) {
    CreateTiers(game.RewardsPoints, _distanceContent, _distanceTierPrefab, _distancePointer, totalScore);
    CreateTiers(game.RewardsPlays, _playsContent, _playsTierPrefab, _playsPointer, totalPlays);
  }

  /// <summary>
  /// Returns null for "reward_collection_upgrade", for unknown type strings and for
  /// reward_collection levels other than 1 to 3. Any other result is a new unparented instance.
  /// </summary>
  public GameObject GetReward(Reward reward) {
    switch (reward.type) {
      case "credit":
        return CreateReward(_creditRewardPrefab, reward.amount.ToString());
      case "sword":
        var sword = _swordRepository.GetSwordById(reward.id);
        // All URL-based rewards (sword, story, character_video, character) go through the string
        // overload, so they share the sword prefab as a frame.
        return CreateReward(sword.ImageUrl);
      case "story":
        var video = _videoRepository.GetEpisodeById(reward.id);
        return CreateReward(video.ThumbnailUrl);
      case "character_video":
        var vlog = _vlogRepository.GetVlogById(reward.id);
        return CreateReward(vlog.ThumbnailUrl);
      case "character":
        var character = _characterRepository.GetCharacterById(reward.id);
        return CreateReward(character.ContactImage);
      case "reward_collection_upgrade":
        break;
      case "reward_collection":
        switch (reward.level) {
          case 1:
            return CreateReward(_bronzeChestRewardPrefab);
          case 2:
            return CreateReward(_silverChestRewardPrefab);
          case 3:
            return CreateReward(_goldChestRewardPrefab);
        }
        break;
    }
    return null;
  }

  /// <summary>
  /// The URL and the prefab's first child RawImage are handed to the download spinner, which fills
  /// the image.
  /// </summary>
  private GameObject CreateReward(string imageUrl) {
    var sword = CreateReward(_swordPrefab);
    var image = sword.GetComponentInChildren<RawImage>();
    _downloadSpinner.DownloadTo(imageUrl, image);
    return sword;
  }

  /// <summary>
  /// A null or empty text leaves the prefab's own label untouched, which is how the chest prefabs
  /// keep theirs.
  /// </summary>
  private GameObject CreateReward(GameObject prefab, string text = null) {
    var reward = Instantiate(prefab);
    if (!string.IsNullOrEmpty(text))
      reward.GetComponentInChildren<TextMeshProUGUI>().text = text;
    return reward;
  }

  private void CreateTiers(List<RewardsInfo> rewardsInfo, RectTransform content, LorviVoRewardTier rewardPrefab, RectTransform distancePointer, int thresholdCompareValue) {
    // Clears earlier tiers so that a repeated call rebuilds the ladder instead of adding to it.
    content.DestroyAllChildren();

    // Highest threshold first: thresholds 10, 50 and 100 become [100, 50, 10], so index 0 is the
    // hardest tier.
    RewardsInfo[] tiers = rewardsInfo.OrderBy(info => info.threshold).Reverse().ToArray();
    LorviVoRewardTier[] rewardTiers = new LorviVoRewardTier[tiers.Length];

    for (int i = 0; i < tiers.Length; i++) {
      rewardTiers[i] = Instantiate(rewardPrefab);
      rewardTiers[i].CreateTier(this, tiers[i], thresholdCompareValue);
      // Passing false keeps the prefab's local layout values instead of preserving its world
      // position.
      rewardTiers[i].transform.SetParent(content, false);
    }

    // Positions are read one frame after parenting, once the UI has had a frame to place the new
    // tiers.
    StartCoroutine(WaitFrame(() => {
      // Walks from the lowest threshold upward, and every reached tier overwrites the pointer. For
      // a value of 60 with [100, 50, 10], the 10 and 50 tiers both set it and 100 is skipped, so
      // the pointer ends at the 50 tier. If no tier is reached, the pointer does not move.
      for (int i = rewardTiers.Length - 1; i >= 0; i--) {
        if (thresholdCompareValue >= tiers[i].threshold) {
          distancePointer.SetPositionY(rewardTiers[i].transform.position.y);
        }
      }
    }));
  }

  private IEnumerator WaitFrame(Action callback) {
    yield return null;
    callback();
  }
}
