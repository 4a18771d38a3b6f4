/*
 * Fetches the caller's country code from a backend endpoint; the constructor sets the client's
 * base URL once from settings.
 */
using System;
using RSG;
using RestSharp;
using Zenject;

namespace GalnoRex
{
    public class CloudFrontService
    {
        readonly IRestClient                            _client;

        [Inject]
        public CloudFrontService(IRestClient client, BackendSettings settings)
        {
            _client = client;
            _client.BaseUrl = new Uri(settings.CloudFrontBasePath);
        }

        public IPromise<string> GetCountryCode(string fallback = "US")
        {
            var promise = new Promise<string>();

            var request = new RestRequest("api/v1/information/country-code", Method.GET);

            _client.ExecuteAsync<ResponseVO<string>>(request, r =>
            {
                UnityToolbag.Dispatcher.InvokeAsync(() =>
                {
                    // A non-OK status or a missing body resolves with the fallback, so this code
                    // only ever resolves the promise. Dispatcher.InvokeAsync hands the resolve off
                    // from the REST callback.
                    bool isSuccessful = r.StatusCode == System.Net.HttpStatusCode.OK && r.Data != null;

                    promise.Resolve(isSuccessful ? r.Data.data : fallback);
                });
            });

            return promise;
        }
    }
}
