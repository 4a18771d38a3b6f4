/*
 * Probes the server by fetching its config path; the URL is built once from the settings.
 */
using System;
using CalvaVan.Utils;
using GalnoRex;
using GalnoRex.Backbone;
using RSG;
using Zenject;

namespace Common.Download
{
    /// <summary>
    /// Reachable means the game server answers: its config's first bytes arrive.
    /// </summary>
    public class InternetReachabilityChecker : IInternetReachabilityChecker
    {
        private readonly WWWAdapter _wwwAdapter;
        private readonly string _url;

        [Inject]
        public InternetReachabilityChecker(WWWAdapter wwwAdapter, BackendSettings settings)
        {
            _wwwAdapter = wwwAdapter;
            // Relative resolution: a BackendUrl without a trailing slash loses its last path
            // segment before the config path is appended.
            _url = new Uri(new Uri(settings.BackendUrl), BackendPaths.Config).AbsoluteUri;
        }

        public IPromise<bool> CheckReachability()
        {
            return _wwwAdapter.CheckReachability(_url);
        }
    }
}
