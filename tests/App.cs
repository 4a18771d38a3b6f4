using System;
using System.IO;
using System.Threading;
using GalnoRex;
using GalnoRex.Signals;
using RSG;
using SeldeTra.Start;
using SeldeTra.Stubs.GameServer;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Zenject;

namespace SeldeTra.Tests
{
    // Starts of the program as start/Program.cs makes them, against a test's own server, and the frames between.
    public static class App
    {
        // This run's devices; they go when the run ends.
        private static readonly string Devices = Path.Combine(Path.GetTempPath(), "SeldeTra-tests-" + Environment.ProcessId);

        static App()
        {
            // The loading ad's stand-in plays for this long instead of 5 s.
            Environment.SetEnvironmentVariable("FREEWHEEL_AD_SECONDS", "0.05");
            AppDomain.CurrentDomain.ProcessExit += (sender, e) =>
            {
                try { Directory.Delete(Devices, true); } catch (IOException) { }
            };
        }

        // A new device: empty PlayerPrefs, profiles, sign-in store and disk cache.
        public static void NewDevice() => Environment.SetEnvironmentVariable("SELDETRA_DATA", Path.Combine(Devices, Guid.NewGuid().ToString("N")));

        // One start: a new world and ProjectContext, the BackendSettings asset pointed at the server.
        public static DiContainer Start(GameServer server)
        {
            Stop();
            JsonUtility.FromJsonOverwrite("{\"_backendUrl\":\"" + server.BaseUrl + "\",\"_cloudFrontBasePath\":\"" + server.BaseUrl + "\"}",
                Resources.Load<BackendSettings>("BackendSettings"));
            return Program.BuildContext().Container;
        }

        public static void Stop()
        {
            ProjectContext.Reset();
            EngineHost.Reset();
        }

        // A start (or the given one) whose player is signed in: the terms accepted on the terms screen, then a new
        // account registered on the login scene (no stored session) or the stored session's account.
        public static DiContainer SignedIn(GameServer server, string register = null, DiContainer container = null)
        {
            container = container ?? Start(server);
            var loggedIn = false;
            container.Resolve<LoggedInSignal>().Event += () => loggedIn = true;
            container.Resolve<Common.TermsAndPrivacyController>().HasAcceptedTermsAndConditions = true;
            if (register != null)
            {
                Until(() => Loaded("Login"));
                container.Resolve<LoginController>().FinishRegisterRequest(new RegistrationRequest { Username = register, Email = register + "@example.test", Password = "1234" });
            }
            Until(() => loggedIn);
            Assert.True(loggedIn, "not signed in");
            return container;
        }

        public static string NewUser(string prefix) => prefix + Guid.NewGuid().ToString("N").Substring(0, 8);

        public static bool Loaded(string scene) => SceneManager.GetSceneByName(scene).isLoaded;

        public static void Until(Func<bool> done, int frames = 1000)
        {
            for (var i = 0; i < frames && !done(); i++)
            {
                Thread.Sleep(5);
                EngineHost.Tick();
            }
        }

        public static T Settle<T>(IPromise<T> promise)
        {
            var value = default(T);
            Settle(promise.Then(v => { value = v; }));
            return value;
        }

        // Ticks until the promise settles; its rejection is thrown.
        public static void Settle(IPromise promise)
        {
            Exception error = null;
            var done = false;
            promise.Then(() => done = true).Catch(ex => { error = ex; done = true; });
            Until(() => done);
            Assert.True(done, "the promise did not settle");
            if (error != null) throw error;
        }
    }
}
