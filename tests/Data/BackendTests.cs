using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using GalnoRex;
using GalnoRex.Content;
using GalnoRex.Signals;
using Localization;
using RestSharp;
using RSG;
using SeldeTra.Stubs.GameServer;
using UnityEngine;
using UnityToolbag;
using Xunit;
using Zenject;
using static GalnoRex.EventsResponseVO.Event;

namespace SeldeTra.Tests.Data
{
    public class BackendTests : IDisposable
    {
        // LanguagePreference joins with the login's CountryHelper in a later issue; this stands where it will be.
        private class Language : ILanguagePreference
        {
            public string CurrentLanguageCode { get; set; } = "es";
            public string CurrentLanguageCodeOrEmpty => IsCurrentFallbackLanguage ? string.Empty : CurrentLanguageCode;
            public string PreferredLanguageCode => CurrentLanguageCode.Substring(0, 2).ToUpper();
            public string FallbackLanguageCode => "en_US";
            public bool IsCurrentFallbackLanguage => CurrentLanguageCode == FallbackLanguageCode;
            public void SetLanguage(string languageCode) => CurrentLanguageCode = languageCode;
        }

        private readonly GameServer _server = new GameServer(0);
        private readonly DiContainer _container = new DiContainer();
        private readonly BackendService _backend;

        public BackendTests()
        {
            EngineHost.Reset();
            _server.Start();
            var settings = Resources.Load<BackendSettings>("BackendSettings");
            JsonUtility.FromJsonOverwrite("{\"_backendUrl\":\"" + _server.BaseUrl + "\"}", settings);

            // The global bindings (a later issue) as the old CalvaVan GlobalInstaller made them.
            _container.Install<GalnoRexSignalsInstaller>();
            _container.BindInstance(settings);
            _container.Bind<Dispatcher>().ToSelf().FromGameObject().WithGameObjectName("[Dispatcher]").AsSingle();
            _container.Bind<BackendService>().AsSingle();
            _container.Bind<ContentManager>().AsSingle();
            _container.BindAllInterfacesAndSelf<Language>().To<Language>().AsSingle();
            _container.BindSignal<LanguageDataChangedSignal>();
            _container.BindTrigger<LanguageDataChangedSignal.Trigger>();
            _container.Resolve<Dispatcher>();
            _backend = _container.Resolve<BackendService>();
        }

        public void Dispose() => _server.Dispose();

        private static T Settle<T>(IPromise<T> promise)
        {
            T value = default;
            Settle(promise.Then(v => { value = v; }));
            return value;
        }

        private static void Settle(IPromise promise)
        {
            Exception error = null;
            var done = false;
            promise.Then(() => done = true).Catch(ex => { error = ex; done = true; });
            for (var i = 0; i < 1000 && !done; i++)
            {
                Thread.Sleep(5);
                EngineHost.Tick();
            }
            Assert.True(done, "the promise did not settle");
            if (error != null) throw error;
        }

        [Fact]
        public void GetBackendConfig_BeforeInitialize_IsFetchedOnceAndKept()
        {
            _server.Config["AppVersion"] = 7;
            var first = _backend.GetBackendConfig();
            Assert.Same(first, _backend.GetBackendConfig());

            var config = Settle(first);
            Assert.Equal(7, config.AppVersion);
            Assert.Equal(_server.BaseUrl + "uploads/", config.Urls.base_url_uploads);
            Assert.Contains(config.AppLanguages, l => l.code == "es");
            Settle(_backend.Initialize());
            Assert.Same(first, _backend.GetBackendConfig());
        }

        [Fact]
        public void Me_ReturnsThePlayersState_ForTheAuthToken()
        {
            _backend.AuthToken = "player-1";
            _server.Player("player-1").Me.credits = 42;

            var state = Settle(_backend.Me()).state;
            Assert.Equal(42, state.credits);
            Assert.Equal(101u, state.swords.Single().id);
            Assert.Empty(state.jobs.active);
        }

        [Fact]
        public void AnswerEvents_ReachTheirSignals_BeforeTheCallResolves()
        {
            _backend.AuthToken = "player-1";
            var fired = new List<string>();
            _container.Resolve<CreditsEventSignal>().Event += c => fired.Add("credits " + c.amount);
            _container.Resolve<SwordUnlockEventSignal>().Event += s => fired.Add("sword " + s.swordId + " " + s.amount);

            var answer = _backend.BuySword(102).Then(vo => { fired.Add("resolved"); return vo; });
            var events = Settle(answer).events;

            Assert.Equal(new[] { "credits -250", "sword 102 1", "resolved" }, fired);
            Assert.Equal(2, events.Count);
        }

        [Fact]
        public void Errors_Reject_ServerErrorsFireBackendError_NoAnswerFiresNetworkError()
        {
            var backendErrors = new List<ErrorResponseVO>();
            var networkErrors = new List<IRestResponse>();
            _container.Resolve<BackendErrorSignal>().Event += (e, full, r) => backendErrors.Add(e);
            _container.Resolve<NetworkErrorSignal>().Event += (m, full, r) => networkErrors.Add(r);

            // No auth token: the server refuses with its error.
            Assert.ThrowsAny<Exception>(() => Settle(_backend.JobStart(1)));
            Assert.Equal("error_not_logged_in", backendErrors.Single().code);

            // The server is gone: no answer, and the failed config is not kept.
            _server.Dispose();
            var config = _backend.GetBackendConfig();
            Assert.ThrowsAny<Exception>(() => Settle(config));
            Assert.Single(networkErrors);
            Assert.NotSame(config, _backend.GetBackendConfig());
        }

        [Fact]
        public void SyncEarlyContent_LoadsTranslations_CurrentLanguageOverFallback()
        {
            var contentManager = _container.Resolve<ContentManager>();
            var translations = _container.Instantiate<LanguageDataRepository>();

            Settle(contentManager.SyncEarlyContent());

            Assert.Equal("Premio del episodio", translations["banked_reward_acr"]);
            Assert.Equal("1 day left", translations["broccolibash_label_day_left"]);
        }

        [Fact]
        public void GetContentData_IsKeptPerTypeAndLanguage_UntilTheCacheIsCleared()
        {
            var contentManager = _container.Resolve<ContentManager>();
            var swords = contentManager.GetContentData<SwordVO>(ContentType.sword);

            Assert.Contains(Settle(swords), s => s.id == 102 && s.price == 250);
            _server.Content["sword"] = new Newtonsoft.Json.Linq.JArray();
            Assert.NotEmpty(Settle(contentManager.GetContentData<SwordVO>(ContentType.sword)));

            contentManager.ClearContentCache();
            Assert.Empty(Settle(contentManager.GetContentData<SwordVO>(ContentType.sword)));
        }
    }
}
