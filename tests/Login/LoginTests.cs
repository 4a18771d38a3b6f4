using System;
using System.Collections;
using Common;
using Common.Json;
using Common.Signals;
using Common.User;
using CalvaVan.Utils;
using GalnoRex;
using GalnoRex.Signals;
using RSG;
using SeldeTra.Stubs.GameServer;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityToolbag;
using Xunit;
using Zenject;
using Player = Common.User.Player;

namespace SeldeTra.Tests.Login
{
    public class LoginTests : IDisposable
    {
        // Stands where the GlobalInstaller is on the ProjectContext, with its login and user bindings.
        private class Host : MonoInstaller, ICoroutineProvider
        {
            public static string BackendUrl;

            public override void InstallBindings()
            {
                Container.Install<AppSignalsInstaller>();
                Container.Install<InteractionSignalsInstaller>();
                Container.Install<GalnoRexSignalsInstaller>();
                Container.Install<Dalton.DaltonInstaller>();
                var settings = ScriptableObject.CreateInstance<BackendSettings>();
                JsonUtility.FromJsonOverwrite("{\"_backendUrl\":\"" + BackendUrl + "\"}", settings);
                Container.BindInstance(settings);
                Container.Bind<BackendService>().AsSingle();
                Container.BindAllAsSingle<SceneLoader>();
                Container.BindInstance(new LoginController.Settings { LoginScene = "Login" });
                Container.Bind<LoginController>().AsSingle();
                Container.Bind<IJsonSerializer>().To<FullSerializerJsonSerializer>().AsSingle();
                Container.Bind<IJsonDeserializer>().To<FullSerializerJsonSerializer>().AsSingle();
                Container.Bind<ICoroutineProvider>().FromInstance(this);
                Container.Bind<Dispatcher>().ToSelf().FromGameObject().WithGameObjectName("[Dispatcher]").AsSingle().NonLazy();
                Container.Bind<Player>().AsSingle();
                Container.Bind<PlayerRank>().AsSingle();
                Container.BindInstance(new PlayerRank.Settings { LevelToRankCurve = new AnimationCurve() });
                Container.Bind<PlayerController>().AsSingle();
                Container.BindAllAsSingle<ProfileManager>().NonLazy();
                Container.BindAllAsSingle<CooldownController>().NonLazy();
            }

            Coroutine ICoroutineProvider.StartCoroutine(IEnumerator routine) => StartCoroutine(routine);
            void ICoroutineProvider.StopCoroutine(Coroutine routine) => StopCoroutine(routine);
        }

        private readonly GameServer _server = new GameServer(0);
        private int _loggedIn;

        public LoginTests()
        {
            _server.Start();
            Host.BackendUrl = _server.BaseUrl;
            EngineHost.Reset();
            PlayerPrefs.DeleteAll();
        }

        public void Dispose()
        {
            ProjectContext.Reset();
            EngineHost.Reset();
            _server.Dispose();
        }

        // A start of the program: a new world and context, then its login.
        private Promise Login(out DiContainer container)
        {
            EngineHost.Reset();
            ProjectContext.Reset();
            container = ProjectContext.Create(new[] { new GameObject("Global").AddComponent<Host>() }, null).Container;
            container.Resolve<LoggedInSignal>().Event += () => _loggedIn++;
            _loggedIn = 0;
            return (Promise)container.Resolve<LoginController>().Login();
        }

        private static void Settle(Promise promise, int frames = 400)
        {
            for (var i = 0; i < frames && promise.CurState == PromiseState.Pending; i++)
            {
                System.Threading.Thread.Sleep(5);
                EngineHost.Tick();
            }
        }

        private static bool LoginSceneLoaded => SceneManager.GetSceneByName("Login").isLoaded;

        [Fact]
        public void StoredSession_FromAnEarlierRegistration_SignsInWithoutTheLoginScene()
        {
            // First start: no session, the login scene until the registration pages finish.
            var login = Login(out var container);
            Settle(login, 30);
            Assert.Equal(PromiseState.Pending, login.CurState);
            Assert.True(LoginSceneLoaded);
            var user = "reg" + Guid.NewGuid().ToString("N").Substring(0, 8);
            container.Resolve<LoginController>().FinishRegisterRequest(new RegistrationRequest { Username = user, Email = user + "@example.test", Password = "1234" });
            Settle(login);
            Assert.Equal(PromiseState.Resolved, login.CurState);
            Assert.Equal(1, _loggedIn);

            // The next start signs in with the stored session: no login scene, the player's state synced.
            login = Login(out container);
            Settle(login);
            Assert.Equal(PromiseState.Resolved, login.CurState);
            Assert.False(LoginSceneLoaded);
            Assert.Equal(1, _loggedIn);
            Assert.Equal(user, container.Resolve<Dalton.DaltonService>().Username);
            Assert.Equal(1000, container.Resolve<PlayerController>().GetCredits());
            Assert.NotNull(_server.Player(container.Resolve<BackendService>().AuthToken));

            // Logging out forgets the session: the start after it shows the login scene again.
            container.Resolve<LoginController>().Logout();
            login = Login(out container);
            Settle(login, 30);
            Assert.True(LoginSceneLoaded);
        }

        [Fact]
        public void WrongStoredSession_FallsBackToTheLoginScene_AndStaysPending()
        {
            PlayerPrefs.SetString("login.sessionToken", "no-such-session");
            var login = Login(out _);
            Settle(login, 30);
            Assert.Equal(PromiseState.Pending, login.CurState);
            Assert.True(LoginSceneLoaded);
            Assert.Equal(0, _loggedIn);
            Assert.False(PlayerPrefs.HasKey("login.sessionToken"));
        }
    }
}
