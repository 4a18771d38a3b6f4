using System.Collections.Generic;
using System.Linq;
using Common.Content;
using Common.Repositories;
using Common.User;

namespace CalvaVan.SeldeTra.SwordCollectionApp
{
    /// <summary>
    /// The player's sword collection: the swords in the player state, looked up in the sword
    /// repository.
    /// </summary>
    public class SwordAppController
    {
        private readonly Player _player;
        private readonly SwordRepository _swordRepository;

        public SwordAppController(Player player, SwordRepository swordRepository)
        {
            _player = player;
            _swordRepository = swordRepository;
        }

        /// <summary>
        /// Swords the state names but the repository does not hold (not published yet) are left out.
        /// </summary>
        public IEnumerable<Sword> GetOwnedSwords()
        {
            return _player.PlayerState.swords
                          .Select(s => _swordRepository.GetSwordById(s.id))
                          .Where(s => s != null);
        }

        /// <summary>
        /// Up to count owned swords that no other running adventure job holds.
        /// </summary>
        public IEnumerable<Sword> GetAdventureJobSwords(uint jobId, int count)
        {
            var busy = _player.PlayerState.timeGames.active
                              .Where(game => game.id != jobId)
                              .SelectMany(game => game.swordIds);

            return GetOwnedSwords().Where(s => !busy.Contains(s.Id)).Take(count);
        }
    }
}
