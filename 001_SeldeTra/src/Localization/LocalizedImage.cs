/*
 * Swaps the sprite of the Image on the same object to match the current language code. The match
 * is applied once in Start and again whenever LanguageDataChangedSignal fires, and each sprite is
 * loaded from Resources by path.
 */
using System;
using System.Linq;
using Common.Download;
using Dalton;
using Temple;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace Localization
{
    [RequireComponent(typeof(Image))]
    public class LocalizedImage : MonoBehaviour
    {
        [Serializable]
        public class LocalizedSprite
        {
            public string LanguageCode;
            [AssetPath(typeof(Sprite))]
            public string ResourcePath;
        }
        
        [SerializeField]
        [HideInInspector]
        private LocalizedSprite[] _images;

        [Inject] private Localizer _localizer;
        [Inject] private LanguagePreference _languagePreference;
        [Inject] private LanguageDataChangedSignal _languageDataChanged;
        
        private Image _image;

        private void Awake()
        {
            _image = GetComponent<Image>();
        }

        private void Start()
        {
            ChangeLanguage();
            
            _languageDataChanged.Event += ChangeLanguage;
        }

        private void OnDestroy()
        {
            // The signal field is null when injection never ran, and the unsubscribe is then
            // skipped.
            if (_languageDataChanged != null)
            {
                _languageDataChanged.Event -= ChangeLanguage;
            }
        }

        public void ChangeLanguage()
        {
            var pref = _languagePreference.CurrentLanguageCode;
            // Compares case-insensitively against the full code, so entries need codes like
            // "en_GB" rather than "en". With no match the image keeps its current sprite.
            var language = _images.FirstOrDefault(i => i.LanguageCode.Equals(pref, StringComparison.OrdinalIgnoreCase));
            if (language != null)
            {
                SetImage(language);
            }
        }

        private void SetImage(LocalizedSprite localized)
        {
            var sprite = Resources.Load<Sprite>(localized.ResourcePath);
            _image.SetNativeSprite(sprite);
            // Releases loaded assets that nothing references any more, which can include the
            // sprite just replaced.
            Resources.UnloadUnusedAssets();
        }
    }
}
