/*
 * Defines the per-reward view components that the reward overlay builds through Zenject factories.
 * Each view receives its reward data in Construct and sets itself up there by filling text,
 * downloading images or instantiating prefabs. ChestRewardView also offers a promise-based
 * sequence of Attract, UpgradeChest and OpenChest, each driving the chest animator or particles
 * and waiting through the promise timer. Each nested EventFactory ties a reward data type to its
 * view.
 */
namespace SeldeTra.RewardOverlay
{
    using UnityEngine;
    using UnityEngine.UI;
    using TMPro;
    using RSG;
    using Zenject;
    using GalnoRex;
    using GalnoRex.Content;
    using GalnoRex.EventsResponseVO.Event;
    using CalvaVan.Common;
    using CalvaVan.Utils;

    public class ChestRewardView : MonoBehaviour
    {
        [SerializeField]
        Transform _chestRoot;
        [SerializeField]
        Transform[] _chestPrefabs;
        [SerializeField]
        ParticleSystem _upgradeParticles;

        [SerializeField]
        Transform _itemComesOutPrefab;
        [SerializeField]
        SoundGroup _chestAppearSound;
        [SerializeField]
        SoundGroup _chestUpgradeSound;

        IPromiseTimer _promiseTimer;
        Animator _chestAnimator;
        SoundManager _soundManager;

        int _chestLevel;
        readonly int _openChestTrigger = Animator.StringToHash("OpenChest");
        readonly int _attractTrigger = Animator.StringToHash("Attract");
        readonly int _openState = Animator.StringToHash("Base Layer.ChestOpens");
        readonly int _revealState = Animator.StringToHash("RevealLayer.ChestItemReveals");

        [Inject]
        void Construct(RewardCollectionData chestData, IPromiseTimer promiseTimer, SoundManager soundManager)
        {
            // CreateIcon runs before the timer and sound manager are stored, which works because
            // it uses neither.
            CreateIcon(chestData.level);

            _promiseTimer = promiseTimer;
            _soundManager = soundManager;
        }

        /// <summary>
        /// Plays particles and a sound, swaps to the icon for the next level after 1.1 seconds,
        /// then waits until the particles stop. The particles object is hidden again at the end.
        /// The next level is computed from the argument's level, not from _chestLevel.
        /// </summary>
        public IPromise UpgradeChest(RewardCollectionData chestData)
        {
            _upgradeParticles.gameObject.SetActive(true);
            _upgradeParticles.Play(true);

            _soundManager.PlaySfx(_chestUpgradeSound.GetClip());

            var promise = this._promiseTimer.WaitFor(1.1f)
                                    .Then(() => CreateIcon(chestData.level + 1))
                                    .Then(() => this._promiseTimer.WaitWhile(d => _upgradeParticles.isPlaying));
            promise.Done(() => _upgradeParticles.gameObject.SetActive(false));
            return promise;

        }

        public IPromise OpenChest()
        {
            // CreateIcon replaces the animator, so the sound manager is handed to the current
            // icon's SoundAnimationEvent each time the chest opens. The icon must carry that
            // component.
            _chestAnimator.gameObject.GetComponent<SoundAnimationEvent>().SoundManager = _soundManager;

            _chestAnimator.SetTrigger(_openChestTrigger);

            // Waits for the open state on layer 0 to end, and only then for the reveal state on
            // layer 1.
            return this._promiseTimer.WaitUntil(d => this._chestAnimator.HasStateEnded(this._openState, 0))
                                    .Then(() => this._promiseTimer.WaitUntil(d => this._chestAnimator.HasStateEnded(this._revealState, 1)));
        }

        public void Attract()
        {
            _soundManager.PlaySfx(_chestAppearSound.GetClip());
            // _attractTrigger names a bool parameter here, not a trigger, so it stays true once
            // set.
            _chestAnimator.SetBool(_attractTrigger, true);
        }

        /// <summary>
        /// The level is used as a 1-based index, so level 1 picks _chestPrefabs[0].
        /// </summary>
        void CreateIcon(int level)
        {
            _chestLevel = level;

            _chestRoot.DestroyAllChildren();
            var icon = Instantiate(_chestPrefabs.ElementAtClamped(level - 1));
            icon.SetParent(_chestRoot, false);
            // Later calls such as OpenChest and Attract use the animator on the newest icon.
            _chestAnimator = icon.GetComponent<Animator>();

            // The RewardItem child is optional. When it exists, it is hidden and the
            // item-comes-out prefab is placed under it.
            var rewardItem = icon.FindChild("RewardItem");
            if (rewardItem != null)
            {
                rewardItem.gameObject.SetActive(false);
                var itemComesOut = Instantiate(_itemComesOutPrefab);
                itemComesOut.SetParent(rewardItem, false);
            }
        }

        public class EventFactory : Factory<RewardCollectionData, ChestRewardView> { }
    }

    public class ContentItemRewardView : MonoBehaviour
    {
        [SerializeField]
        RawImage _image;
        [SerializeField]
        TMP_Text _typeText;
        
        [Inject]
        void Construct(ContentItemUnlockData contentItemData, ContentLookup contentLookup, ImageDownloadSpinner downloader)
        {
            _typeText.text = contentLookup.GetNameForContent(contentItemData.contentItemId, contentItemData.type);

            var url = contentLookup.GetImageUrlForContent(contentItemData.contentItemId, contentItemData.type);

            // When the lookup returns no URL, nothing is downloaded and the image keeps what the
            // prefab had.
            if (url != null)
            {
                downloader.DownloadTo(url, _image);
            }
        }

        public class EventFactory : Factory<ContentItemUnlockData, ContentItemRewardView> { }
    }

    public class CreditsRewardView : MonoBehaviour
    {
        [SerializeField]
        TMP_Text _amountText;

        [Inject]
        void Construct(CreditsData creditsData)
        {
            // The "0" format prints the amount with no decimal places.
            _amountText.text = creditsData.amount.ToString("0");
        }

        public class EventFactory : Factory<CreditsData, CreditsRewardView> { }
    }

    public class SpraypaintRewardView : MonoBehaviour
    {
        [SerializeField]
        Transform _spraypaintRoot;
        [SerializeField]
        TMP_Text _amountText;

        [Inject]
        void Construct(RewardCollectionUpgradeData spraypaintData, Settings settings)
        {
            _spraypaintRoot.DestroyAllChildren();
            // The offset is 2, so level 2 picks SpraypaintPrefabs[0].
            var spraypaintIcon = Instantiate(settings.SpraypaintPrefabs.ElementAtClamped(spraypaintData.level - 2));
            spraypaintIcon.SetParent(_spraypaintRoot, false);

            // The text is hidden for amounts of zero or below, but it is still set either way.
            _amountText.gameObject.SetActive(spraypaintData.amount > 0);
            _amountText.text = $"x{spraypaintData.amount}";
        }

        [System.Serializable]
        public class Settings
        {
            public Transform[] SpraypaintPrefabs;
        }

        public class EventFactory : Factory<RewardCollectionUpgradeData, SpraypaintRewardView> { }
    }

    public class SwordRewardView : MonoBehaviour
    {
        [SerializeField]
        RawImage _swordImage;

        [Inject]
        void Construct(SwordUnlockData swordData, SwordRepository swordRepository, ImageDownloadSpinner imageDownloader)
        {
            // The event id is cast to uint because that is what the repository lookup takes.
            var sword = swordRepository.GetSwordById((uint)swordData.swordId);
            imageDownloader.DownloadTo(sword.ImageUrl, _swordImage);
        }

        public class EventFactory : Factory<SwordUnlockData, SwordRewardView> { }
    }
}
