/*
 * Builds the shop screen and runs the buy flow. On Start it fills the sword scroll with an
 * optional ad-sword item and the shoppable swords, then fills the chest panel with up to three
 * shuffled shop chests and the spray panel with shop sprays. Each entry is a ShopItemView tile
 * holding a factory-made model. Clicking a tile plays a swish, copies the model into ItemPanel and
 * opens the buy overlay. If the player confirms, the entry goes to ShopController.
 */
using System.Collections.Generic;
using Common.Content;
using Common.Repositories;
using DG.Tweening;
using System.Linq;
using RSG;
using UnityEngine;
using UnityEngine.UI;
using Zenject;
using CalvaVan.UI;

namespace SeldeTra.ShopApp
{
    /// <summary>
    /// Main shop screen: builds the sword, chest and spray paint lists and routes purchases through
    /// the item panel.
    /// </summary>
    public class ShopMainView : MonoBehaviour
    {
        [SerializeField]
        ShopItemView _itemPrefab;
        [SerializeField]
        ItemPanel _itemPanel;
        [SerializeField]
        ScrollRect _swordScrollRect;
        [SerializeField]
        Transform _chestScrollPanel;
        [SerializeField]
        Transform _sprayScrollPanel;

        [SerializeField, Header("Pages")]
        PageGroup _pageGroup;
        [SerializeField]
        PageGroup _overlayPageGroup;
        [SerializeField]
        Page _buyItemPage;

        [SerializeField, Header("Sound")]
        SoundGroup _swishSounds;

        SoundManager _soundManager;

        ShopController _shopController;
        /// <summary>
        /// Replaced on each BuyItem call; it resolves with the player's answer from ItemPanel.
        /// </summary>
        Promise<bool> _buyPromise;

        SwordRepository _swordRepository;
        ShopSwordView.Factory _swordFactory;

        RewardCollectionRepository _rewardCollectionRepository;
        ShopChestView.Factory _chestFactory;

        RewardCollectionUpgradeRepository _sprayRepository;
        ShopSprayView.Factory _sprayFactory;

        ShopRandomSword.Factory _randomSword;

        [Inject]
        void Construct(ShopController shopController, SwordRepository swordRepository, ShopSwordView.Factory swordFactory, RewardCollectionRepository chestRepository, ShopChestView.Factory chestFactory, RewardCollectionUpgradeRepository sprayRepository, ShopSprayView.Factory sprayFactory, ShopRandomSword.Factory randomSwordFactory, SoundManager soundManager)
        {
            _shopController = shopController;
            _swordRepository = swordRepository;
            _swordFactory = swordFactory;
            _rewardCollectionRepository = chestRepository;
            _chestFactory = chestFactory;
            _sprayRepository = sprayRepository;
            _sprayFactory = sprayFactory;
            _randomSword = randomSwordFactory;
            _soundManager = soundManager;
        }

        void Start()
        {
            // Swords are built once at start; UpdateItems rebuilds only the chest and spray panels.
            AddSwords();
            UpdateItems();
        }

        void OnDestroy()
        {
        }

        public void ShowItemPanel(GameObject item, Sword sword)
        {
            _soundManager.PlaySfx(_swishSounds.GetClip());
            _itemPanel.SetItem(item, sword.Name, sword.Price);
            // The purchase is sent only when the panel resolves true; a false answer just lets the
            // overlay close.
            BuyItem().Done((buy) =>
            {
                if (buy)
                {
                    _shopController.BuyItem(sword);
                }
            });
        }


        public void ShowItemPanel(GameObject item, RewardCollection chest)
        {
            _soundManager.PlaySfx(_swishSounds.GetClip());
            _itemPanel.SetItem(item, chest.Name, chest.Price);
            BuyItem().Done((buy) =>
            {
                if (buy)
                {
                    _shopController.BuyItem(chest);
                }
            });
        }

        public void ShowItemPanel(GameObject item, RewardCollectionUpgrade spray)
        {
            _soundManager.PlaySfx(_swishSounds.GetClip());
            _itemPanel.SetItem(item, spray.Name, spray.Price);
            BuyItem().Done((buy) =>
            {
                if (buy)
                {
                    _shopController.BuyItem(spray);
                }
            });
        }

        /// <summary>
        /// Opens the buy overlay page and chains onto a fresh ItemPanel promise. When
        /// ConfirmPurchase resolves that promise, this method's own promise resolves with the same
        /// answer, and the overlay is hidden after the Then step has run.
        /// </summary>
        IPromise<bool> BuyItem()
        {
            _buyPromise = new Promise<bool>();
            _overlayPageGroup.SetCurrentPage(_buyItemPage);

            _itemPanel.BuyPanel().Then((buy) =>
            {
                _buyPromise.Resolve(buy);
            }).Done(() =>
            {
                _overlayPageGroup.HideAll();
            });
            return _buyPromise;
        }

        void UpdateItems()
        {
            // Both panels are cleared before refilling, so a repeated call does not stack
            // duplicate chest or spray tiles.
            _chestScrollPanel.DestroyAllChildren();
            _sprayScrollPanel.DestroyAllChildren();

            AddChests();
            AddSprays();
        }

        void AddSwords()
        {
            var randomSwords = _swordRepository.GetAdSwords();
            var shop = _swordRepository.GetShoppableSwords();

            // Clearing first means a rebuild starts empty. The random sword item is added before
            // the shop swords, which makes it the first child of the content.
            _swordScrollRect.content.DestroyAllChildren();

            AddRandomSwordItem(randomSwords);
            AddShopSwords(shop);

            // Jumps to the right end (1) and tweens back to the left end (0) over 1.6 seconds
            // after a 0.4 second delay, so the list slides across into view.
            _swordScrollRect.horizontalNormalizedPosition = 1;
            _swordScrollRect.DOHorizontalNormalizedPos(0f, 1.6f).SetEase(Ease.InOutQuad).SetDelay(0.4f);
        }

        void AddShopSwords(IEnumerable<Sword> shop)
        {
            foreach (var sword in shop)
            {
                // The tile and the sword model are separate objects: the tile is cloned from
                // _itemPrefab here, and SetItem reparents the factory-made model into the tile.
                var shopItem = Instantiate(_itemPrefab);
                shopItem.transform.SetParent(_swordScrollRect.content, false);

                var shopSword = _swordFactory.Create(sword);
                shopItem.SetItem(this, shopSword.gameObject, sword);
            }
        }

        void AddRandomSwordItem(IEnumerable<Sword> randomSwords)
        {
            // The ad-sword item is built only when exactly four ad swords exist; three or five
            // skip it and log a warning instead.
            if (randomSwords.Count() == 4)
            {
                var randomSword = _randomSword.Create(randomSwords);
                randomSword.transform.SetParent(_swordScrollRect.content, false);
            }
            else
            {
                Debug.LogWarning("not enough swords with ad flag");
            }
        }

        void AddChests()
        {
            var shopableChests = _rewardCollectionRepository.GetAllRewardCollections().ToList().Where(reward => reward.Shop).ToList();
            // Only chests flagged Shop are considered. GetObjects shuffles this list in place and
            // takes at most three, so five eligible chests yield three tiles and two yield two.
            var availableChests = _shopController.GetObjects<RewardCollection>(shopableChests, 3);
            for (int i = 0; i < availableChests.Count; i++)
            {
                var chestItem = Instantiate(_itemPrefab);
                chestItem.transform.SetParent(_chestScrollPanel, false);
                // The same RewardCollection goes to both the factory and the tile. As a result,
                // the Level that ShopChestView sets is the level later sent with the purchase.
                var chest = _chestFactory.Create(availableChests[i]);
                chestItem.SetItem(this, chest.gameObject, availableChests[i]);
            }
        }

        void AddSprays()
        {
            // Every spray paint flagged for the shop is offered.
            foreach (var spray in _sprayRepository.GetAllRewardCollectionsUpgrades().Where(spray => spray.Shop))
            {
                var sprayItem = Instantiate(_itemPrefab);
                sprayItem.transform.SetParent(_sprayScrollPanel, false);
                var shopSpray = _sprayFactory.Create(spray);
                sprayItem.SetItem(this, shopSpray.gameObject, spray);
            }
        }
    }
}
