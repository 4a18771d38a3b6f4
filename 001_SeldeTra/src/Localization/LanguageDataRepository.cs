/*
 * Holds the app's translations as a case-insensitive dictionary from key to text, and the content
 * manager syncs it. Each sync clears the table and merges the data fetched by
 * GetFallbackLanguageData. That fetch is skipped when the preference reports the current language
 * as the fallback. The default fetch is then merged on top, so its entries win on shared keys.
 * Each fetch logs its own errors. A successful chain fires the language-data-changed trigger.
 */
using System;
using System.Collections.Generic;
using RSG;
using M_Debug = UnityEngine.Debug;
using GalnoRex.Backbone;
using GalnoRex.Content;
using Zenject;

namespace Localization
{
    public sealed class LanguageDataRepository : IContentSyncable, ILanguageData
    {
        #region Properties

        /// <summary>
        /// A missing key returns the key itself.
        /// </summary>
        public string this[string key] { get { return _data.ContainsKey(key) ? _data[key] : key; } }

        #endregion

        #region Members

        private readonly ILanguagePreference _languagePreference;
        private readonly LanguageDataChangedSignal.Trigger _languageDataChangedTrigger;
        /// <summary>
        /// Later merges overwrite earlier values for the same key.
        /// </summary>
        private Dictionary<String,String> _data;

        #endregion

        #region Build
        [Inject]
        public LanguageDataRepository(ContentManager contentManager, ILanguagePreference languagePreference, LanguageDataChangedSignal.Trigger languageDataChangedTrigger)
        {
            _languagePreference = languagePreference;
            _languageDataChangedTrigger = languageDataChangedTrigger;

            // Registers with the content manager as an early syncable; the table stays empty until
            // SyncContent runs.
            contentManager.RegisterEarlySyncable(this);

            // OrdinalIgnoreCase makes "Label_Level" and "label_level" hit the same entry.
            _data = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        }

        public bool ContainsKey(string key)
        {
            return _data.ContainsKey(key);
        }
        #endregion

        #region Behaviour

        public IPromise SyncContent (ContentManager contentManager)
        {
            // Clearing first keeps keys from an earlier sync from surviving when the new data
            // lacks them.
            _data.Clear();

            // Order matters: if both fetches define a key, the text from the second one is kept.
            var p = GetFallbackLanguageData(contentManager)
                .Then( () => GetLanguageData(contentManager) );

            // Listeners are told only when the chain resolves, not when it is rejected.
            p.Done(_languageDataChangedTrigger.Fire);

            return p;
        }

        private IPromise GetFallbackLanguageData(ContentManager contentManager)
        {
            // Skips the first fetch, leaving only the default one.
            if (_languagePreference.IsCurrentFallbackLanguage) {
                return Promise.Resolved();
            }

            return GetLanguageData(contentManager, string.Empty);
        }

        private IPromise GetLanguageData(ContentManager contentManager, string languageCodeOverride = null)
        {
            return contentManager.GetSingleContentItem<Dictionary<string, string>>(ContentType, languageCodeOverride)
                .Catch(HandleGetContentError)
                .Then((Dictionary<string, string> content) => {
                    MergeLanguageData(content);
                    return Promise.Resolved();
                })
                .Catch(HandleSyncError);
        }

        private void MergeLanguageData(IDictionary<string, string> newData)
        {
            foreach (var entry in newData)
            {
                // The indexer adds new keys and overwrites existing ones, so merge order decides
                // which text remains.
                _data[entry.Key] = entry.Value;
            }
        }

        private void HandleSyncError(Exception ex)
        {
            M_Debug.LogErrorFormat("Error Syncing {0}", ex.Message);
        }

        private void HandleGetContentError(Exception ex)
        {
            M_Debug.LogErrorFormat("Error getting app translations {0}", ex.Message);
        }

        #endregion

        public ContentType ContentType { get { return ContentType.app_translation; } }
    }
}
