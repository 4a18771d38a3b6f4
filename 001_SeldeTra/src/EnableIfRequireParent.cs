/*
 * Once injected, asks for the current country settings and activates this object when parental
 * permission is required, or does the reverse when _invert is set.
 */
using Common;
using UnityEngine;
using Zenject;

public class EnableIfRequireParent : MonoBehaviour
{
    [SerializeField]
    private bool _invert;

    [Inject]
    private void Construct(CountryHelper countryHelper)
    {
        if (gameObject != null)
        {
            countryHelper.GetCurrentCountrySettings().Done(EnableObjects);
        }
    }

    private void EnableObjects(Dalton.DaltonCountrySettings settings)
    {
        if (gameObject != null)
        {
            gameObject.SetActive(settings.RequiresParentalPermission ^ _invert);
        }
    }
}
