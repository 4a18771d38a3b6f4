/*
 * Fetches one content type from the content manager and passes only the items whose publish time
 * has come to a subclass override, which rebuilds that subclass's own collection. Each subclass
 * constructor passes its content type up, then calls InitialContentSync. CharacterRepository is
 * one such subclass and wraps each item in a Character.
 */
using System;
using System.Linq;
using GalnoRex.Content;
using Common.Content;
using RSG;

namespace Common.Repositories
{
    public class BaseRepository<T> where T : IContentItemVO
    {
        protected readonly GalnoRex.Content.ContentManager _contentManager;
        private readonly ContentType _contentType;

        protected BaseRepository(ContentType contentType, ContentManager contentManager)
        {
            _contentType     = contentType;
            _contentManager = contentManager;
        }

        protected void InitialContentSync()
        {
            ContentSync().Done();
        }


        /// <summary>
        /// Resolves its promise after the override has run. If the fetch fails, the promise is
        /// rejected with that exception and the override is not called.
        /// </summary>
        private IPromise ContentSync()
        {
            var p = new Promise();
            _contentManager.GetContentData<T>(_contentType)
                           .Then(content =>
                           {
                               // The filter is lazy, so UtcNow is read as the override enumerates.
                               // An item with no publish_start is kept, and one that starts an
                               // hour from now is dropped.
                               OnAddContentData(content.Where(item => !item.publish_start.HasValue || (item.publish_start.Value <= DateTimeOffset.UtcNow)));
                               p.Resolve();
                           })
                           .Catch(ex => p.Reject(ex));

            p.Done();
            return p;
        }

        protected virtual void OnAddContentData(System.Collections.Generic.IEnumerable<T> content)
        {
        }
    }

    public sealed class CharacterRepository : BaseRepository<CharacterVO>
    {
        private readonly System.Collections.Generic.HashSet<Character> _characters = new System.Collections.Generic.HashSet<Character>();

        [Zenject.Inject]
        public CharacterRepository(GalnoRex.Content.ContentManager contentManager) : base(GalnoRex.Content.ContentType.character, contentManager)
        {
            InitialContentSync();
        }

        protected override void OnAddContentData(System.Collections.Generic.IEnumerable<CharacterVO> content)
        {
            // Clearing first makes each sync replace the earlier characters instead of adding to
            // them.
            _characters.Clear();
            foreach (var characterData in content)
            {
                _characters.Add(new Character(characterData));
            }
        }


        public System.Collections.Generic.IEnumerable<Character> GetAllCharacters() => _characters;

        public System.Collections.Generic.IEnumerable<Character> GetAllValidCharacters() => _characters.Where(character => character.IsValid);

        /// <summary>
        /// Returns null when no character has this id, which includes every id before any content
        /// arrives.
        /// </summary>
        public Character GetCharacterById(uint id) => _characters.FirstOrDefault(c => c.Id == id);
    }
}
