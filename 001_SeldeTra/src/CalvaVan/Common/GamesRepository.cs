/*
 * Keeps the published games and finds one by numeric id or by slug.
 */
using System.Collections.Generic;
using System.Linq;
using GalnoRex.Content;
using Common.Content;
using UnityEngine;

namespace Common.Repositories
{
    public sealed class GamesRepository : BaseRepository<GameVO>
    {
        private System.Collections.Generic.HashSet<Game> _games = new System.Collections.Generic.HashSet<Game>();

        [Zenject.Inject]
        public GamesRepository(GalnoRex.Content.ContentManager contentManager) : base(GalnoRex.Content.ContentType.game, contentManager)
        {
            InitialContentSync();
        }

        protected override void OnAddContentData(System.Collections.Generic.IEnumerable<GameVO> content)
        {
            _games.Clear();
            foreach (GameVO t in content)
            {
                _games.Add(new Game(t));
            }
            // Writes the loaded ids to the Unity log after every sync.
            Debug.Log(_games.Select(g => g.Id).ToNiceString());
        }


        public System.Collections.Generic.IEnumerable<Game> GetGames() => _games;


        /// <summary>
        /// Null when no game has this id.
        /// </summary>
        public Game GetGameWithId(uint id) => _games.FirstOrDefault(game => game.Id == id);


        /// <summary>
        /// String equality here is ordinal and case-sensitive, so "Arena" does not match "arena".
        /// Returns null when no game matches.
        /// </summary>
        public Game GetGameWithSlug(string slug) => _games.FirstOrDefault(game => game.Slug == slug);
    }
}
