/*
 * Shows a reward chest whose four textures come either from a downloadable collection skin or from
 * inspector defaults, chosen by chest level. Injection builds the icon from the chest data
 * straight away. UpgradeChest plays particles and then switches the graphics to the next level.
 * OpenChest runs the open animation on layer 0 and then the reveal on layer 1, and resolves after
 * both. Attract plays a sound and sets the attract parameter. EventFactory creates the view from
 * RewardCollectionData.
 */
using Common.Content;
using Common.Download;
using Common.Repositories;
using GalnoRex.Content;
using static GalnoRex.EventsResponseVO;
using static GalnoRex.EventsResponseVO.Event;
using CalvaVan.Utils;
using RSG;
using Temple;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace SeldeTra.RewardsApp.RewardViews
{
    public class ChestRewardView : MonoBehaviour
    {
        [SerializeField] private Transform _chestRoot;
        [SerializeField] private ParticleSystem _upgradeParticles;
        /// <summary>
        /// Instantiated once per view under _rewardTransform, which is hidden when the icon is
        /// created.
        /// </summary>
        [SerializeField] private Transform _itemComesOutPrefab;
        [SerializeField] private SoundGroup _chestAppearSound;
        [SerializeField] private SoundGroup _chestUpgradeSound;
        [Space(10)]
        [SerializeField] private Animator _chestAnimator;
        [SerializeField] private Transform _rewardTransform;

        /// <summary>
        /// Fallback textures, picked by index level minus one through ElementAtClamped.
        /// </summary>
        [Header("Visuals")] [SerializeField] private Skin[] _defaultSkins;

        [SerializeField, Space(10)] private RawImage _bottomPiece;
        [SerializeField] private RawImage _topClosedPiece;
        [SerializeField] private RawImage _topOpenPiece;
        [SerializeField] private RawImage _lockPiece;

        private readonly int _openChestTrigger = Animator.StringToHash("OpenChest");
        /// <summary>
        /// Set through SetBool in Attract, so the controller needs a bool parameter with this name.
        /// </summary>
        private readonly int _attractTrigger = Animator.StringToHash("Attract");
        private readonly int _openState = Animator.StringToHash("Base Layer.ChestOpens");
        /// <summary>
        /// The reveal state is on animator layer 1 and the open state on layer 0, and OpenChest
        /// waits for them in that order.
        /// </summary>
        private readonly int _revealState = Animator.StringToHash("RevealLayer.ChestItemReveals");

        // Injects
        private IPromiseTimer _promiseTimer;

        [Inject] private SoundManager _soundManager;
        [Inject] private RewardCollectionRepository _rewardRepository;
        [Inject] private RewardCollectionSkinRepository _skinRepository;
        [Inject] private IAssetDownloader<Texture2D> _textureDownloader;

        [Inject]
        private void Construct(RewardCollectionData chestData, IPromiseTimer promiseTimer)
        {
            // CreateIcon does not use the timer, so building the graphics before _promiseTimer is
            // assigned is fine.
            CreateIcon(chestData);
            _promiseTimer = promiseTimer;
        }

        public IPromise UpgradeChest(RewardCollectionData chestData)
        {
            _upgradeParticles.gameObject.SetActive(true);
            _upgradeParticles.Play(true);
            _soundManager.PlaySfx(_chestUpgradeSound.GetClip());
            // After 1.1 s the textures switch to level + 1, and then the promise waits until the
            // particles stop. chestData is not modified, so level + 1 is always relative to the
            // data passed in.
            var p = _promiseTimer.WaitFor(1.1f)
                .Then(() => UpdateChestGraphics(chestData, chestData.level + 1))
                .Then(() => _promiseTimer.WaitWhile(_ => _upgradeParticles.isPlaying));
            p.Done(() => _upgradeParticles.gameObject.SetActive(false));
            return p;
        }

        public IPromise OpenChest()
        {
            // The sound event component on the animator object gets the sound manager before the
            // trigger starts the animation that uses it.
            var soundEvent = _chestAnimator.gameObject.GetComponent<SoundAnimationEvent>();
            soundEvent.SoundManager = _soundManager;

            _chestAnimator.SetTrigger(_openChestTrigger);
            return _promiseTimer
                .WaitUntil(_ => _chestAnimator.HasStateEnded(_openState, 0))
                .Then(() => _promiseTimer.WaitUntil(_ => _chestAnimator.HasStateEnded(_revealState, 1)));
        }

        public void Attract()
        {
            _soundManager.PlaySfx(_chestAppearSound.GetClip());
            _chestAnimator.SetBool(_attractTrigger, true);
        }

        private void CreateIcon(RewardCollectionData chestData, int? chestLevel = null)
        {
            UpdateChestGraphics(chestData, chestLevel);

            // _rewardTransform is optional. When it is set, the item prefab is added under it and
            // stays hidden.
            if (_rewardTransform != null)
            {
                _rewardTransform.gameObject.SetActive(false);
                var reward = Instantiate(_itemComesOutPrefab);
                reward.SetParent(_rewardTransform, false);
            }
        }

        private void UpdateChestGraphics(RewardCollectionData chestData, int? chestLevel = null)
        {
            var rewardCollection = _rewardRepository.GetRewardCollectionWithId(chestData.rewardCollectionId);

            // An explicit chestLevel overrides the stored level, and null falls back to
            // chestData.level.
            var level = chestLevel ?? chestData.level;
            if (rewardCollection.SkinId.HasValue)
            {
                var collectionSkin = _skinRepository.GetSkinWithId(rewardCollection.SkinId.Value);
                if (collectionSkin != null)
                {
                    // First applies the skin that ElementAtClamped picks for index level - 1
                    // (index 2 for level 3), then replaces it with the exact-level skin if one
                    // exists.
                    ApplySkin(collectionSkin.Skins.ElementAtClamped(level - 1));
                    if (collectionSkin.HasSkinWithLevel(level))
                    {
                        ApplySkin(collectionSkin.GetSkinWithLevel(level));
                        // The return skips the defaults. Without a skin id, or without a skin for
                        // that id, the inspector defaults below are used.
                        return;
                    }
                }
            }
            
            var chestSkin = _defaultSkins.ElementAtClamped(level - 1);
            ApplySkin(chestSkin);
        }

        /// <summary>
        /// Assigns textures from inspector assets synchronously.
        /// </summary>
        private void ApplySkin(Skin skin)
        {
            _bottomPiece.texture = skin.BottomPiece;
            _topClosedPiece.texture = skin.TopClosedPiece;
            _topOpenPiece.texture = skin.TopOpenPiece;
            _lockPiece.texture = skin.LockPiece;
        }
        
        /// <summary>
        /// Each piece downloads on its own, so the four pieces can update at different moments.
        /// </summary>
        private void ApplySkin(RewardCollectionSkinVO.SkinImages chestSkin)
        {
            ApplySkinTo(_bottomPiece, chestSkin.bottom_image);
            ApplySkinTo(_topClosedPiece, chestSkin.top_closed_image);
            ApplySkinTo(_topOpenPiece, chestSkin.top_open_image);
            ApplySkinTo(_lockPiece, chestSkin.lock_image);
        }
        
        private void ApplySkinTo(RawImage image, string url)
        {
            _textureDownloader.Download(url)
                .Done(texture =>
                {
                    // Unity's null check also catches an image destroyed before its download
                    // completed.
                    if (image != null)
                    {
                        image.texture = texture;
                    }
                });
        }

        /// <summary>
        /// Zenject factory; the RewardCollectionData it receives becomes the Construct argument.
        /// </summary>
        public class EventFactory : Factory<RewardCollectionData, ChestRewardView>
        {
        }
    }

    /// <summary>
    /// Four textures matching the four RawImage pieces of the chest. The class is serializable so
    /// it can be edited in the inspector.
    /// </summary>
    [System.Serializable]
    public class Skin
    {
        public Texture2D BottomPiece;
        public Texture2D TopClosedPiece;
        public Texture2D TopOpenPiece;
        public Texture2D LockPiece;
    }
}
