using System;
using System.Threading;
using Common.Signals;
using GalnoRex;
using SeldeTra.Start;
using SeldeTra.Stubs.GameServer;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Zenject;

namespace SeldeTra.Tests.Start
{
    public class StartTests : IDisposable
    {
        private readonly GameServer _server = new GameServer(0);
        private SeldeTraettings _launched;
        private bool _initialized, _started;

        public StartTests()
        {
            _server.Start();
            PlayerPrefs.DeleteAll();
        }

        public void Dispose()
        {
            ProjectContext.Reset();
            EngineHost.Reset();
            _server.Dispose();
        }

        // One start of the program, as start/Program.cs builds it, against the test's server.
        private DiContainer Start()
        {
            ProjectContext.Reset();
            EngineHost.Reset();
            JsonUtility.FromJsonOverwrite("{\"_backendUrl\":\"" + _server.BaseUrl + "\",\"_cloudFrontBasePath\":\"" + _server.BaseUrl + "\"}",
                Resources.Load<BackendSettings>("BackendSettings"));
            var container = Program.BuildContext().Container;
            container.Resolve<AppDidInitializeSignal>().Event += () => _initialized = true;
            container.Resolve<AppDidStartSignal>().Event += () => _started = true;
            container.Resolve<QuavaVioDidLaunchSignal>().Event += app => _launched = app;
            return container;
        }

        private static void Until(Func<bool> done, int frames = 1000)
        {
            for (var i = 0; i < frames && !done(); i++)
            {
                Thread.Sleep(5);
                EngineHost.Tick();
            }
        }

        private static bool Loaded(string scene) => SceneManager.GetSceneByName(scene).isLoaded;

        [Fact]
        public void AcceptedTermsAndAStoredSession_LaunchTheStartApp()
        {
            PlayerPrefs.SetInt("calvavan.readTermsAndConditions", 1);
            // An earlier start: no session, so the login scene, where the player registers.
            var container = Start();
            Until(() => Loaded("Login"));
            var user = "start" + Guid.NewGuid().ToString("N").Substring(0, 8);
            container.Resolve<LoginController>().FinishRegisterRequest(new RegistrationRequest { Username = user, Email = user + "@example.test", Password = "1234" });
            Until(() => _started);

            // This start signs in with the stored session and launches the start app.
            _launched = null;
            _started = false;
            container = Start();
            var settings = container.Resolve<AppSettings>();
            Until(() => Loaded(settings.StartQuavaVio.AppScene));
            Assert.True(_initialized && _started);
            Assert.Same(settings.StartQuavaVio, _launched);
            Assert.True(Loaded(settings.OverlayScene));
            Assert.True(Loaded(settings.StartQuavaVio.AppScene));
            Assert.False(Loaded("Login"));
        }

        [Fact]
        public void AHigherServerAppVersion_LoadsTheUpdateRequiredScene_AndStops()
        {
            _server.Config["AppVersion"] = 2;
            Start();
            Until(() => Loaded("UpdateRequired"));
            Until(() => _initialized, 100);
            Assert.True(Loaded("UpdateRequired"));
            Assert.False(_initialized);
        }
    }
}
