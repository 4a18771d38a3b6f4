/*
 * Builds the two reward ladders of a community game, one checked against score and one against
 * play count, and makes the reward objects shown in them. CreateRewards runs CreateTiers once per
 * ladder, and each tier instance is handed this component, its reward info and the player's value.
 * GetReward turns a Reward record into a GameObject: a credit prefab with the amount, an image
 * prefab whose picture is handed to the download spinner, or a chest from the injected factory.
 * After the tiers are parented, a one-frame coroutine waits for layout before it moves each
 * ladder's pointer.
 */
namespace SeldeTra.BigBroccoliBashApp
{
    using System;
    using System.Linq;
    using Common.Content;
    using Common.Download;
    using Common.Repositories;
    using static GalnoRex.Content.CommunityGameVO;
    using static RewardsApp.RewardViews.ChestRewardView;
    using TMPro;
    using UnityEngine;
    using UnityEngine.UI;
    using Zenject;

    public class LorviVoRewards : MonoBehaviour
    {
        [SerializeField]
        private RectTransform _distanceContent;
        [SerializeField]
        private RectTransform _playsContent;
        [SerializeField]
        private RectTransform _distancePointer;
        [SerializeField]
        private RectTransform _playsPointer;

        [Space(10f)]
        [SerializeField]
        private LorviVoRewardTier _distanceTierPrefab;
        [SerializeField]
        private LorviVoRewardTier _playsTierPrefab;

        [Space(10f)]
        [SerializeField]
        private GameObject _creditRewardPrefab;
        [SerializeField]
        private GameObject _swordPrefab;

        [Inject]
        private ImageDownloadSpinner _downloadSpinner;
        [Inject]
        private SwordRepository _swordRepository;
        [Inject]
        private CharacterRepository _characterRepository;
        [Inject]
        private VideoRepository _videoRepository;
        [Inject]
        private VlogRepository _vlogRepository;
        [Inject]
        private EventFactory _chestFactory;

        /// <summary>
        /// totalScore is compared against the RewardsPoints thresholds and totalPlays against the
        /// RewardsPlays thresholds; each call rebuilds its ladder from scratch.
        /// </summary>
        public void CreateRewards(CommunityGame game, int totalScore, int totalPlays)
        {
            CreateTiers(game.RewardsPoints, _distanceContent, _distanceTierPrefab, _distancePointer, totalScore);
            CreateTiers(game.RewardsPlays, _playsContent, _playsTierPrefab, _playsPointer, totalPlays);
        }

        public GameObject GetReward(Reward reward)
        {
            // Unknown type strings and "reward_collection_upgrade" fall through to the null
            // return, so callers must handle a null result.
            switch (reward.type)
            {
                case "credit":
                    return CreateReward(_creditRewardPrefab, reward.amount.ToString());
                case "sword":
                    // Sword, story, vlog and character rewards all use the same image prefab; only
                    // the source of the URL differs.
                    var sword = _swordRepository.GetSwordById(reward.id);
                    return CreateReward(sword.ImageUrl);
                case "story":
                    var story = _videoRepository.GetEpisodeById(reward.id);
                    return CreateReward(story.ThumbnailUrl);
                case "character_video":
                    var vlog = _vlogRepository.GetVlogById(reward.id);
                    return CreateReward(vlog.ThumbnailUrl);
                case "character":
                    var character = _characterRepository.GetCharacterById(reward.id);
                    return CreateReward(character.ContactImage);
                case "reward_collection_upgrade":
                    break;
                case "reward_collection":
                    // Chests are built with an amount of 1 plus the reward's level and id; the
                    // factory's returned component is unwrapped to its GameObject.
                    return _chestFactory.Create(new GalnoRex.EventsResponseVO.Event.RewardCollectionData()
                    {
                        level = reward.level,
                        amount = 1,
                        rewardCollectionId = reward.id
                    }).gameObject;
            }
            return null;
        }

        /// <summary>
        /// Uses _swordPrefab as the frame for every image reward and gives the first RawImage found
        /// under it to the download spinner before returning the object.
        /// </summary>
        private GameObject CreateReward(string imageUrl)
        {
            var gameObject = CreateReward(_swordPrefab);
            var image = gameObject.GetComponentInChildren<RawImage>();
            _downloadSpinner.DownloadTo(imageUrl, image);
            return gameObject;
        }

        /// <summary>
        /// Text goes to the first TextMeshProUGUI in the hierarchy only when it is non-empty, so
        /// null or empty text leaves the prefab's own label as it is; the new object is left
        /// unparented for the caller.
        /// </summary>
        private GameObject CreateReward(GameObject prefab, string text = null)
        {
            var gameObject = Instantiate(prefab);
            if (!string.IsNullOrEmpty(text))
            {
                gameObject.GetComponentInChildren<TextMeshProUGUI>().text = text;
            }
            return gameObject;
        }

        private void CreateTiers(System.Collections.Generic.List<RewardsInfo> rewardsInfo, RectTransform content,
            LorviVoRewardTier rewardPrefab, RectTransform distancePointer, int thresholdCompareValue)
        {
            // Old tiers are removed first so that repeated calls do not stack ladders.
            content.DestroyAllChildren();
            // Sorted by threshold ascending and then reversed, so index 0 holds the highest
            // threshold and becomes the first child of content.
            var tiers = rewardsInfo
                .OrderBy(info => info.threshold)
                .Reverse()
                .ToArray();
            LorviVoRewardTier[] rewardTiers = new LorviVoRewardTier[tiers.Length];
            for (var i = 0; i < tiers.Length; i++)
            {
                rewardTiers[i] = Instantiate(rewardPrefab);
                rewardTiers[i].CreateTier(this, tiers[i], thresholdCompareValue);
                // worldPositionStays is false, so the tier takes its local layout inside content
                // instead of keeping its world position.
                rewardTiers[i].transform.SetParent(content, false);
            }

            // Wait for Unity layouting
            StartCoroutine(WaitFrame(() => {
                // Walks from the lowest threshold upward, and every tier the value has reached
                // moves the pointer, so the last move wins and the pointer ends on the highest
                // tier reached. Example: thresholds ordered 100, 50, 10 with a value of 60: i=2
                // (10) and i=1 (50) move it, but i=0 (100) does not, so it rests on the 50 tier.
                // If no threshold is reached, the pointer is not moved.
                for (var i = rewardTiers.Length - 1; i >= 0; i--)
                {
                    if (thresholdCompareValue >= tiers[i].threshold)
                    {
                        distancePointer.SetPositionY(rewardTiers[i].transform.position.y);
                    }
                }
            }));
        }

        private System.Collections.IEnumerator WaitFrame(Action callback)
        {
            // Skips exactly one frame so positions reflect the layout pass before the callback
            // reads them.
            yield return null;
            callback();
        }
    }
}
