using System.Collections.Generic;
using System.Linq;
using Common.Content;
using Newtonsoft.Json.Linq;
using RSG;
using Zenject;
using UnityEngine;

namespace GalnoRex.Content
{
    /// <summary>
    /// Loads content from the server, one list per content type and language, kept in memory until
    /// the cache is cleared. It needs no login, so repositories can sync before the backend is
    /// initialized.
    /// </summary>
    public class ContentManager
    {
        #region Members

        private readonly BackendService _backendService;
        private readonly ICurrentLanguage _currentLanguage;
        private readonly List<IContentSyncable> _earlySyncables = new List<IContentSyncable>();
        private readonly Dictionary<string, IPromise<JToken>> _cache = new Dictionary<string, IPromise<JToken>>();

        #endregion

        [Inject]
        public ContentManager(BackendService backendService, ICurrentLanguage currentLanguage)
        {
            _backendService = backendService;
            _currentLanguage = currentLanguage;
        }

        #region Behaviour

        public void RegisterEarlySyncable(IContentSyncable syncable)
        {
            _earlySyncables.Add(syncable);
        }

        public IPromise SyncEarlyContent()
        {
            Debug.Log("[ContentManager] syncing the early content");
            return Promise.All(_earlySyncables.Select(syncable => syncable.SyncContent(this)));
        }

        public IPromise<IEnumerable<T>> GetContentData<T>(ContentType contentType)
        {
            return GetContent(contentType, null).Then(content => (IEnumerable<T>)content.ToObject<List<T>>());
        }

        /// <summary>
        /// The first item of the type. A null code means the current language, an empty one the
        /// fallback language.
        /// </summary>
        public IPromise<T> GetSingleContentItem<T>(ContentType contentType, string languageCodeOverride = null)
        {
            return GetContent(contentType, languageCodeOverride).Then(content => content.First.ToObject<T>());
        }

        private IPromise<JToken> GetContent(ContentType contentType, string languageCodeOverride)
        {
            // The current language is sent as empty when it is the fallback, so both share one entry.
            var languageCode = languageCodeOverride ?? _currentLanguage.CurrentLanguageCodeOrEmpty;
            var key = contentType + "/" + languageCode;

            IPromise<JToken> content;
            if (!_cache.TryGetValue(key, out content))
            {
                content = _backendService.GetContent(contentType, languageCode);
                _cache[key] = content;
                // A failed load is not kept, so the next request asks the server again.
                content.Catch(ex => { if (_cache.TryGetValue(key, out var cached) && cached == content) _cache.Remove(key); });
            }
            return content;
        }

        #endregion
    }
}
