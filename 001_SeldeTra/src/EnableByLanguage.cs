/*
 * Shows or hides its game object once at start by checking whether the preferred language code is
 * in a configured list; an empty list leaves it untouched.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Zenject;

public class EnableByLanguage : MonoBehaviour
{
    #region Members
#pragma warning disable 0649
    [SerializeField]
    List<string> _languageCodes;

    [SerializeField]
    bool _active = false;
#pragma warning restore 0649

    [Inject]
    Localization.ILanguagePreference _languagePreference;
    #endregion

    #region Behavior
    // Start is called before the first frame update
    void Start()
    {
        if (!_languageCodes.Any()) 
            return;

        bool enable = _languageCodes.Contains(_languagePreference.CurrentLanguageCode);
        // With _active false the test is inverted, so listed codes hide the object and unlisted
        // ones show it.
        gameObject.SetActive(enable == _active);
    }
    #endregion

}
