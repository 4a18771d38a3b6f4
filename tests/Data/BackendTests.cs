/*
 * Runs the backend service against the stub game server. Each test starts from a fresh device,
 * starts the server itself (or, in the error test, later), then starts or signs in the app. Settle
 * waits on one of the service's promises and throws if it is rejected. Until polls a condition for
 * a bounded time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Common.Signals;
using GalnoRex;
using GalnoRex.Content;
using GalnoRex.Signals;
using Localization;
using RestSharp;
using SeldeTra.Stubs.GameServer;
using UnityEngine;
using Xunit;
using static SeldeTra.Tests.App;

namespace SeldeTra.Tests.Data
{
    public class BackendTests : IDisposable
    {
        private readonly GameServer _server = new GameServer(0);

        /// <summary>
        /// The server is not started here, so the error test can run its start while no server
        /// answers.
        /// </summary>
        public BackendTests() => NewDevice();

        public void Dispose()
        {
            Stop();
            _server.Dispose();
        }

        [Fact]
        public void GetBackendConfig_FetchedByTheStart_IsKept()
        {
            _server.Start();
            // Set before the app starts, so the config fetched during the start carries this
            // value.
            _server.Config["AppVersion"] = 7;
            var backend = App.Start(_server).Resolve<BackendService>();
            var first = backend.GetBackendConfig();

            var config = Settle(first);
            Assert.Equal(7, config.AppVersion);
            Settle(backend.Initialize());
            // Initialize reuses the config promise that the start fetched instead of asking the
            // server again.
            Assert.Same(first, backend.GetBackendConfig());
        }

        [Fact]
        public void Me_ReturnsThePlayersState_AnswerEventsReachTheirSignals_BeforeTheCallResolves()
        {
            _server.Start();
            var container = SignedIn(_server, NewUser("me"));
            var backend = container.Resolve<BackendService>();
            // Changed on the server's copy of the player, so the credits in Me's answer can only
            // come from the server.
            _server.Player(backend.AuthToken).Me.credits = 420;

            var state = Settle(backend.Me()).state;
            Assert.Equal(420, state.credits);

            var fired = new List<string>();
            container.Resolve<CreditsEventSignal>().Event += c => fired.Add("credits");
            container.Resolve<SwordUnlockEventSignal>().Event += s => fired.Add("sword " + s.swordId);
            // BuySword's answer carries two events, credits and the sword unlock. Both reach their
            // signals before this continuation adds "resolved".
            var answer = backend.BuySword(102).Then(vo => { fired.Add("resolved"); return vo; });
            Assert.Equal(2, Settle(answer).events.Count);
            Assert.Equal(new[] { "credits", "sword 102", "resolved" }, fired);
        }

        [Fact]
        public void Errors_Reject_AFailedConfigIsNotKept_ServerErrorsFireBackendError_NoAnswerFiresNetworkError()
        {
            // The server is not up yet: the start's calls get no answer.
            var container = App.Start(_server);
            var backend = container.Resolve<BackendService>();
            var backendErrors = new List<ErrorResponseVO>();
            var networkErrors = new List<IRestResponse>();
            container.Resolve<BackendErrorSignal>().Event += (e, full, r) => backendErrors.Add(e);
            container.Resolve<NetworkErrorSignal>().Event += (m, full, r) => networkErrors.Add(r);
            var config = backend.GetBackendConfig();
            Assert.ThrowsAny<Exception>(() => Settle(config));
            // The condition is never true, so this just waits out its limit for any late error
            // signals.
            Until(() => false, 20);

            // Up now: the config is asked again; without a session the server refuses with its error.
            _server.Start();
            // The rejected config promise was dropped, so asking again makes a new one.
            Assert.NotSame(config, backend.GetBackendConfig());
            Settle(backend.GetBackendConfig());
            Assert.ThrowsAny<Exception>(() => Settle(backend.JobStart(1)));
            Assert.Equal("error_not_logged_in", backendErrors.Single().code);

            // Gone again: one call, no answer, one network error.
            _server.Dispose();
            // Only the error from the call below is counted.
            networkErrors.Clear();
            Assert.ThrowsAny<Exception>(() => Settle(backend.JobStart(1)));
            Assert.Single(networkErrors);
        }

        [Fact]
        public void TheStartsEarlyContent_LoadsTranslations_ChosenLanguageOverFallback()
        {
            _server.Start();
            // Stored before the start so the early content loads Spanish. A key missing in Spanish
            // falls back to the English text, and an unknown key comes back as itself.
            PlayerPrefs.SetString("localizer.preferredLanguage", "es");
            var container = App.Start(_server);
            var initialized = false;
            container.Resolve<AppDidInitializeSignal>().Event += () => initialized = true;
            Until(() => initialized);

            var translations = container.Resolve<LanguageDataRepository>();
            Assert.Equal("Premio del episodio", translations["banked_reward_acr"]);
            Assert.Equal("1 day left", translations["broccolibash_label_day_left"]);
            Assert.Equal("no_such_key", translations["no_such_key"]);
        }
    }
}
