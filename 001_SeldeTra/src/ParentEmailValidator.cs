/*
 * Validates a registration email field and, in countries that require parental permission, also a
 * consent toggle. The country flag arrives asynchronously after injection, and until it resolves
 * only the email is checked. A text change and a toggle change both recompute IsValid from the
 * current text and toggle state. Enabling resets the toggle to off before the base class reloads
 * and checks the text.
 */
using Common;
using Common.Login;
using GalnoRex;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

public class ParentEmailValidator : TMP_InputFieldValidator
{
    [SerializeField]
    private Toggle _parentConsentToggle;

    [Inject]
    private readonly LoginController _loginController;
    private bool _requiresParentalPermission;

    [Inject]
    private void Construct(CountryHelper countryHelper)
    {
        countryHelper.GetCurrentCountrySettings().Done(OnCountryFound);
    }

    private void OnCountryFound(Melvevia.MelveviaCountrySettings settings)
    {
        _requiresParentalPermission = settings.RequiresParentalPermission;
    }

    protected override void OnEnable()
    {
        _parentConsentToggle.isOn = false;
        base.OnEnable();
        _parentConsentToggle.onValueChanged.AddListener(CheckToggle);
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        _parentConsentToggle.onValueChanged.RemoveListener(CheckToggle);
    }

    private void CheckToggle(bool isOn)
    {
        IsValid = Validate();
    }

    protected override bool CheckValidity(string input)
    {
        return Validate();
    }

    private bool Validate()
    {
        if (_requiresParentalPermission)
        {
            return _loginController.IsValidEmail(InputField.text) && _parentConsentToggle.isOn;
        }
        return _loginController.IsValidEmail(InputField.text);
    }
}
