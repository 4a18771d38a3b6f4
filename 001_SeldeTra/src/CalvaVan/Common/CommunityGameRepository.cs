/*
 * Keeps the published community games and tells which one is running now and which starts later,
 * both judged against the current UTC time. HasActiveGame builds on GetCurrentGameId, which builds
 * on GetCurrentGame.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GalnoRex.Content;
using Common.Content;
using UnityEngine;

namespace Common.Repositories
{
    public sealed class CommunityGameRepository : BaseRepository<CommunityGameVO>
    {
        /// <summary>
        /// The set is unordered, so when several games match a query, the one returned follows
        /// enumeration order and not date.
        /// </summary>
        private System.Collections.Generic.HashSet<CommunityGame> _games = new System.Collections.Generic.HashSet<CommunityGame>();

        public CommunityGameRepository(GalnoRex.Content.ContentManager contentManager) : base(GalnoRex.Content.ContentType.community_game, contentManager)
        {
            InitialContentSync();
        }

        protected override void OnAddContentData(System.Collections.Generic.IEnumerable<CommunityGameVO> content)
        {
            _games.Clear();
            foreach (var vo in content)
            {
                _games.Add(new CommunityGame(vo));
            }
        }


        public CommunityGame GetGameWithId(uint id) => _games.FirstOrDefault(game => game.Id == id);


        public bool HasContent() => _games.Count > 0;


        public CommunityGame GetCurrentGame()
        {
            // Both bounds are strict and a missing date excludes the game. A game whose start
            // equals now is neither current nor upcoming.
            var currentGame = _games.FirstOrDefault(vo => (vo.StartDate != null && vo.StartDate < DateTimeOffset.UtcNow) && (vo.EndDate != null && vo.EndDate > DateTimeOffset.UtcNow));
            if (currentGame == null)
            {
                Debug.Log("No current game found");
                return null;
            }

            return currentGame;
        }


        public CommunityGame GetNextGame()
        {
            var nextGame = _games.FirstOrDefault(vo => vo.StartDate != null && vo.StartDate > DateTimeOffset.UtcNow);
            if (nextGame == null)
            {
                Debug.Log("No next game found");
                return null;
            }

            return nextGame;
        }


        public uint? GetCurrentGameId()
        {
            var game = GetCurrentGame();

            // Null when no game is running now.
            return game?.Id ?? null;
        }


        public bool HasActiveGame()
        {
            // An empty set returns false here without the log line that GetCurrentGame writes when
            // it finds nothing.
            if (!HasContent())
            {
                return false;
            }

            return GetCurrentGameId() != null;
        }
    }
}
