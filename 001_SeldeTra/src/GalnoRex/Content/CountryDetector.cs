using RSG;
using Zenject;
using UnityEngine;

namespace GalnoRex.Content
{
    /// <summary>
    /// The country as CloudFront sees the player's connection ("US" when it cannot tell).
    /// </summary>
    public class CountryDetector : ICountryDetector
    {
        private readonly CloudFrontService _cloudFrontService;

        [Inject]
        public CountryDetector(CloudFrontService cloudFrontService)
        {
            _cloudFrontService = cloudFrontService;
        }

        public IPromise<string> DetectCountry()
        {
            return _cloudFrontService.GetCountryCode().Then(code =>
            {
                Debug.Log("[CountryDetector] country " + code);
                return code;
            });
        }
    }
}
