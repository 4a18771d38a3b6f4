/*
 * Keeps the published swords and serves them in several ways: the whole list, by id, by name
 * fragment, by active sponsorship, and as two random picks of up to five for the shop and up to
 * four for ads. The picks are built on first request and cached in their own lists. A content sync
 * replaces the swords but leaves those lists unchanged.
 */
using System.Collections.Generic;
using System.Linq;
using GalnoRex.Content;
using Common.Content;

namespace Common.Repositories
{
    public sealed class SwordRepository : BaseRepository<SwordVO>
    {
        private Common.User.PlayerController _playerController;
        private System.Collections.Generic.List<Sword> _swords = new System.Collections.Generic.List<Sword>();

        private System.Collections.Generic.List<Sword> _shopSwords = new System.Collections.Generic.List<Sword>(5);
        private System.Collections.Generic.List<Sword> _adSwords   = new System.Collections.Generic.List<Sword>(4);

        [Zenject.Inject]
        public SwordRepository(GalnoRex.Content.ContentManager contentManager, Common.User.PlayerController playerController) : base(GalnoRex.Content.ContentType.sword, contentManager)
        {
            _playerController = playerController;
            InitialContentSync();
        }


        public System.Collections.Generic.IEnumerable<Sword> GetAllSwords() => _swords;

        public System.Collections.Generic.List<Sword> GetShoppableSwords()
        {
            // A full list is reused. A short one is rebuilt on each call, including one that held
            // every candidate because fewer than five qualified.
            if (_shopSwords.Count < 5)
            {
                GenerateRandomSwordList(_shopSwords, 5, sword => sword.Shop && (sword.Common || _playerController.IsItemUnlocked(sword)));
            }
            return _shopSwords;
        }


        /// <summary>
        /// Case-insensitive substring match: "fire" finds "Firebrand", an empty string matches
        /// every sword, and null throws ArgumentNullException.
        /// </summary>
        public System.Collections.Generic.IEnumerable<Sword> GetFilteredSwords(string contains) => _swords.Where(s => s.Name.IndexOf(contains, System.StringComparison.OrdinalIgnoreCase) >= 0);


        public Sword GetSwordById(uint id) => _swords.FirstOrDefault(s => s.Id == id);


        public System.Collections.Generic.IEnumerable<Sword> GetActiveSponsorshipSwords() => _swords.Where(s => s.IsSponsorShipActive);


        public System.Collections.Generic.IEnumerable<Sword> GetAdSwords()
        {
            if (_adSwords.Count < 4)
            {
                GenerateRandomSwordList(_adSwords, 4, sword => sword.IsAd);
            }
            return _adSwords;
        }

        protected override void OnAddContentData(IEnumerable<SwordVO> content)
        {
            _swords.Clear();
            foreach (var swordVO in content)
            {
                _swords.Add(new Sword(swordVO));
            }
            _swords.TrimExcess();
        }

        private void GenerateRandomSwordList(System.Collections.Generic.List<Sword> list, int maxValue, System.Func<Sword, bool> predicate)
        {
            int numberOfSwords = maxValue;
            list.Clear();
            var swordArray = _swords.Where(predicate).ToArray();
            int arrayLength = swordArray.Length;
            // With no more candidates than slots, all are taken in order and no random draw
            // happens.
            if (arrayLength <= numberOfSwords)
            {
                for (int j = 0; j < arrayLength; j++)
                {
                    list.Add(swordArray[j]);
                }
                return;
            }

            // Seeded with the UTC day of the year, so the same candidates give the same picks
            // throughout that day. On day 45, for example, the seed is 45.
            System.Random random = new System.Random(System.DateTime.UtcNow.DayOfYear);
            for (int j = 0; j < numberOfSwords; j++)
            {
                Sword item = swordArray[random.Next(arrayLength)];
                // Redraws until the draw is not already in the list, so the picks hold no repeats.
                while (list.Contains(item))
                {
                    item = swordArray[random.Next(arrayLength)];
                }
                list.Add(item);
            }
        }
    }
}
