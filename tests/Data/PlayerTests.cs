using System;
using System.Collections;
using Common;
using Common.Json;
using Common.Signals;
using Common.User;
using CalvaVan.Utils;
using Dalton;
using GalnoRex;
using GalnoRex.Signals;
using RSG;
using SeldeTra.Stubs.GameServer;
using UnityEngine;
using UnityToolbag;
using Xunit;
using Zenject;
using Player = Common.User.Player;

namespace SeldeTra.Tests.Data
{
    public class PlayerTests : IDisposable
    {
        // Stands where the GlobalInstaller is on the ProjectContext: the data layer's bindings as its old
        // InstallUserBindings made them, and the coroutine host.
        private class Host : MonoInstaller, ICoroutineProvider
        {
            public static string BackendUrl;

            public override void InstallBindings()
            {
                Container.Install<AppSignalsInstaller>();
                Container.Install<InteractionSignalsInstaller>();
                Container.Install<GalnoRexSignalsInstaller>();
                var settings = ScriptableObject.CreateInstance<BackendSettings>();
                JsonUtility.FromJsonOverwrite("{\"_backendUrl\":\"" + BackendUrl + "\"}", settings);
                Container.BindInstance(settings);
                Container.Bind<BackendService>().AsSingle();
                Container.Bind<DaltonService>().AsSingle();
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

        public PlayerTests()
        {
            _server.Start();
            Host.BackendUrl = _server.BaseUrl;
        }

        public void Dispose()
        {
            ProjectContext.Reset();
            EngineHost.Reset();
            _server.Dispose();
        }

        // The login's part: the account signs in (registered at its first start) and hands its token on, then LoggedIn.
        private static DiContainer Start(string user, bool register = false)
        {
            EngineHost.Reset();
            ProjectContext.Reset();
            var container = ProjectContext.Create(new[] { new GameObject("Global").AddComponent<Host>() }, null).Container;
            var dalton = container.Resolve<DaltonService>();
            container.Resolve<BackendService>().AuthToken = Settle(register ? dalton.Register(user, user + "@example.test", "1234") : dalton.Login(user, "1234"));
            container.Resolve<LoggedInSignal.Trigger>().Fire();
            return container;
        }

        private static T Settle<T>(IPromise<T> promise)
        {
            var result = default(T);
            var done = false;
            promise.Done(r => { result = r; done = true; });
            for (var i = 0; i < 500 && !done; i++)
            {
                System.Threading.Thread.Sleep(5);
                EngineHost.Tick();
            }
            Assert.True(done);
            return result;
        }

        [Fact]
        public void PlayerController_ReflectsMe_ThenTheEventsOfLaterAnswers()
        {
            var user = "buyer" + Guid.NewGuid().ToString("N");
            var container = Start(user, true);
            var player = container.Resolve<PlayerController>();
            var backend = container.Resolve<BackendService>();
            var updates = 0;
            container.Resolve<PlayerUpdatedSignal>().Event += () => updates++;

            Settle(player.SyncPlayerState().Then(() => Promise<bool>.Resolved(true)));
            Assert.Equal(1000, player.GetCredits());
            Assert.Equal(1, player.GetLevel());
            Assert.True(player.IsEligibleForDailyReward());
            Assert.True(updates > 0);

            // Buying a sword: its answer's credits and swordUnlock events reach the state.
            Settle(backend.BuySword(102));
            Assert.Equal(750, player.GetCredits());
            Assert.Equal(2, player.GetLevel());

            // The daily reward taken: its event sets the wait, so the player is no longer eligible.
            Settle(backend.DailyRewardGet(player.GetDailyRewardId(), 1));
            Assert.False(player.IsEligibleForDailyReward());
            Assert.Equal(_server.Player(backend.AuthToken).Me.credits, player.GetCredits());
        }

        [Fact]
        public void Cooldown_SetBeforeARestart_StillRunsAfterIt()
        {
            var user = "cooler" + Guid.NewGuid().ToString("N");
            var cooldowns = Start(user, true).Resolve<CooldownController>();
            cooldowns.SetCooldown(7, 3600);
            cooldowns.SetCooldown(8, 2);

            // The restart: the world and the context go, a new controller reads the same profile at login.
            var container = Start(user);
            cooldowns = container.Resolve<CooldownController>();
            var ready = new System.Collections.Generic.List<uint>();
            container.Resolve<CooldownReadySignal>().Event += ready.Add;
            Assert.InRange(cooldowns.GetDuration(7), 3590, 3600);
            Assert.InRange(cooldowns.GetDuration(8), 0, 2);
            for (var i = 0; i < 200; i++) EngineHost.Tick(1f / 30);
            Assert.Equal(new[] { 8u }, ready);

            // Another account has its own profile.
            Assert.Equal(0, Start(user + "b", true).Resolve<CooldownController>().GetDuration(7));
        }
    }
}
