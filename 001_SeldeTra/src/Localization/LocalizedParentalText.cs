/*
 * Where the current country requires parental permission, replaces the key of the LocalizedText on
 * the same object with this component's own key. Only the key changes, so the new text appears on
 * the next LocalizedText.ChangeLanguage call, which runs in Start and on language data changes.
 */
using Common;
using Dalton;
using UnityEngine;
using Zenject;

namespace Localization
{
    [RequireComponent(typeof(LocalizedText))]
    public class LocalizedParentalText : MonoBehaviour
    {
        [SerializeField]
        private string _key;
        
        [Inject]
        private Localizer _localizer;
        [Inject]
        private LanguageDataChangedSignal _languageDataChanged;

        [Inject]
        private void Construct(CountryHelper countryHelper)
        {
            countryHelper.GetCurrentCountrySettings().Done(HandleParentalText);
        }

        void HandleParentalText(DaltonCountrySettings settings)
        {
            var requiresParental = settings.RequiresParentalPermission;

            if (requiresParental)
            {
                GetComponent<LocalizedText>().OverrideKey = _key;
            }
        }
    }
}
