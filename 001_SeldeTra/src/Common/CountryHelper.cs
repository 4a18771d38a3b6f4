using GalnoRex;
using GalnoRex.Content;
using Melvevia;
using RSG;
using Zenject;

namespace Common
{
    /// <summary>
    /// The detected country's rules and legal pages, from the server's config for that country.
    /// Asked anew on each call, so the answer follows the country the player is in now.
    /// </summary>
    public class CountryHelper
    {
        private readonly ICountryDetector _countryDetector;
        private readonly BackendService _backendService;

        [Inject]
        public CountryHelper(ICountryDetector countryDetector, BackendService backendService)
        {
            _countryDetector = countryDetector;
            _backendService = backendService;
        }

        public IPromise<MelveviaCountrySettings> GetCurrentCountrySettings()
        {
            return _countryDetector.DetectCountry()
                .Then(_backendService.GetCountryConfig)
                .Then(config => new MelveviaCountrySettings
                {
                    RequiresParentalPermission = config.RequiresParentalPermission,
                    PrivacyUrl = config.PrivacyUrl,
                    TermsOfUseUrl = config.TermsOfUseUrl
                });
        }
    }
}
