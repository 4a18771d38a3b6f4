/*
 * Keeps the list of languages the app offers. The constructor first reads a JSON copy from the
 * persistent data folder. If that leaves nothing, it uses a built-in list. It then asks the
 * backend for its config; when that completes with a non-empty language list, the list replaces
 * the current one and is written back to the file, so the next launch starts from it.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Common.Json;
using GalnoRex;

namespace Localization
{
    public sealed class LanguageOptions
    {
        private readonly IJsonDeserializer _deserializer;
        private readonly IJsonSerializer _serializer;
        private readonly string _path = Path.Combine(Application.persistentDataPath, "languageoptions.json");

        public LanguageOptions(IJsonSerializer serializer, IJsonDeserializer deserializer, BackendService backendService)
        {
            _serializer = serializer;
            _deserializer = deserializer;

            LoadFromDisk();
           
            if (AllLanguages == null)
            {
                CreateFallbackOptions();
            }

           backendService.GetBackendConfig().Done(CopyFromBackendConfig);
        }

        public LanguageOptionVO[] AllLanguages { get; private set; }

        /// <summary>
        /// An absent or empty backend list keeps whatever came from disk or the built-in list, and
        /// the file is not rewritten.
        /// </summary>
        private void CopyFromBackendConfig(BackendConfig config)
        {
            if (config.AppLanguages != null && config.AppLanguages.Any())
            {
                AllLanguages = config.AppLanguages.ToArray();
                WriteToDisk();
            }
        }

        /// <summary>
        /// Matches the code exactly and case-sensitively; with no match the first entry is
        /// returned, so "fr" against the built-in list gives "en_US".
        /// </summary>
        public LanguageOptionVO GetLanguageOption(string languageCode)
        {
            return AllLanguages.FirstOrDefault(l => l.code == languageCode) ?? AllLanguages[0];
        }

        private void CreateFallbackOptions()
        {
            AllLanguages = new[]
            {
                new LanguageOptionVO { code = "en_US", name = "English (US)"},
                new LanguageOptionVO { code = "en_AU", name = "English (AUS)"},
                new LanguageOptionVO { code = "en_GB", name = "English (UK)"},
                new LanguageOptionVO { code = "es", name = "Español"},
                new LanguageOptionVO { code = "pt", name = "Português"},
                new LanguageOptionVO { code = "it", name = "Italiano"},
                new LanguageOptionVO { code = "pl", name = "Polski"},
                new LanguageOptionVO { code = "ko", name = "한국의"},
                new LanguageOptionVO { code = "ja", name = "日本語"}
            };
        }

        /// <summary>
        /// A missing file only logs a message, and any other failure, such as unreadable JSON, is
        /// logged as an exception. In both cases, and when the JSON deserializes to null,
        /// AllLanguages keeps its previous value, which is null during construction.
        /// </summary>
        private void LoadFromDisk()
        {
            try
            {
                var json = File.ReadAllText(_path);
                var deserializedLanguages = _deserializer.Deserialize<LanguageOptionVO[]>(json);
                if(deserializedLanguages != null)
                {
                    AllLanguages = deserializedLanguages;
                }
               
            }
            catch (FileNotFoundException)
            {
                Debug.Log("No cached language options found, reverting to default");
            }
            catch (System.Exception e)
            {
                Debug.LogException(e);
            }
        }

        /// <summary>
        /// Write errors are logged and swallowed, so the in-memory list stays in use even when the
        /// cache is not updated.
        /// </summary>
        private void WriteToDisk()
        {
            var json = _serializer.Serialize(AllLanguages);

            try
            {
                File.WriteAllText(_path, json);
            }
            catch (System.Exception e)
            {
                Debug.LogException(e);
            }
        }
    }
}
