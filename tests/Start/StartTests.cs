using System;
using Common.Signals;
using GalnoRex;
using GalnoRex.Signals;
using RSG;
using SeldeTra.Stubs.GameServer;
using UnityEngine;
using Xunit;
using static SeldeTra.Tests.App;

namespace SeldeTra.Tests.Start
{
    public class StartTests : IDisposable
    {
        private readonly GameServer _server = new GameServer(0);

        public StartTests()
        {
            _server.Start();
            NewDevice();
        }

        public void Dispose()
        {
            Stop();
            _server.Dispose();
        }

        [Fact]
        public void AHigherServerAppVersion_LoadsTheUpdateRequiredScene_AndStops()
        {
            _server.Config["AppVersion"] = 2;
            var initialized = false;
            App.Start(_server).Resolve<AppDidInitializeSignal>().Event += () => initialized = true;
            Until(() => Loaded("UpdateRequired"));
            Until(() => initialized, 100);
            Assert.True(Loaded("UpdateRequired"));
            Assert.False(initialized);
        }

        [Fact]
        public void WrongStoredSession_FallsBackToTheLoginScene_AndStaysPending()
        {
            PlayerPrefs.SetInt("calvavan.readTermsAndConditions", 1);
            PlayerPrefs.SetString("login.sessionToken", "no-such-session");
            var container = App.Start(_server);
            var loggedIn = 0;
            container.Resolve<LoggedInSignal>().Event += () => loggedIn++;
            Until(() => Loaded("Login"));
            Until(() => false, 30);
            Assert.True(Loaded("Login"));
            Assert.Equal(PromiseState.Pending, ((Promise)container.Resolve<LoginController>().Login()).CurState);
            Assert.Equal(0, loggedIn);
            Assert.False(PlayerPrefs.HasKey("login.sessionToken"));
        }
    }
}
