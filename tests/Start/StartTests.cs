/*
 * Boot and lifecycle tests of the whole app against the stub server. A higher server app version
 * stops start-up at the update scene, a stored session the server rejects falls back to login and
 * is deleted, a pause longer than the settings' refresh threshold signs out and restarts, and the
 * back key walks the history back and then quits on the start app. The helpers drive the engine
 * host: Suspend pauses and resumes around a real sleep, PressBack presses and releases Escape with
 * a tick for each, and QuitHandlerIn adds a running quit handler to a loaded scene.
 */
using System;
using System.Threading;
using CalvaVan.UI;
using Common.Signals;
using GalnoRex;
using GalnoRex.Signals;
using HomeOverlay;
using RSG;
using SeldeTra.History;
using SeldeTra.Stubs.GameServer;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using static SeldeTra.Tests.App;
using static SeldeTra.Tests.SceneParts;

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
            // Set before App.Start, so the app's first config read sees the higher version.
            _server.Config["AppVersion"] = 2;
            var initialized = false;
            App.Start(_server).Resolve<AppDidInitializeSignal>().Event += () => initialized = true;
            Until(() => Loaded("UpdateRequired"));
            // The condition should never hold, so this waits out the given bound and the assertion
            // below is not made too early.
            Until(() => initialized, 100);
            Assert.True(Loaded("UpdateRequired"));
            Assert.False(initialized);
        }

        [Fact]
        public void WrongStoredSession_FallsBackToTheLoginScene_AndStaysPending()
        {
            // Written before start-up: the terms flag lets the app reach the login scene, and the
            // token is one the server has not issued.
            PlayerPrefs.SetInt("calvavan.readTermsAndConditions", 1);
            PlayerPrefs.SetString("login.sessionToken", "no-such-session");
            var container = App.Start(_server);
            var loggedIn = 0;
            container.Resolve<LoggedInSignal>().Event += () => loggedIn++;
            Until(() => Loaded("Login"));
            // Always false, so this only lets the bound pass, giving a late sign-in time to show.
            Until(() => false, 30);
            Assert.True(Loaded("Login"));
            Assert.Equal(PromiseState.Pending, ((Promise)container.Resolve<LoginController>().Login()).CurState);
            Assert.Equal(0, loggedIn);
            // The rejected token has been removed from the stored preferences.
            Assert.False(PlayerPrefs.HasKey("login.sessionToken"));
        }

        // The device sends the app to the background and back after the given time.
        private static void Suspend(int milliseconds)
        {
            // A tick after each change lets the app see the pause and the resume; the real sleep
            // between them is the time away.
            EngineHost.SetPaused(true);
            EngineHost.Tick();
            Thread.Sleep(milliseconds);
            EngineHost.SetPaused(false);
            EngineHost.Tick();
        }

        [Fact]
        public void APauseLongerThanTheRefreshThreshold_RefreshesTheApp_AShortOneDoesNot()
        {
            var container = App.Start(_server);
            // Overwrites only _suspendRefreshThreshold on the resolved settings and leaves their
            // other values as they were.
            JsonUtility.FromJsonOverwrite("{\"_suspendRefreshThreshold\":1}", container.Resolve<AppSettings>());
            SignedIn(_server, NewUser("sleeper"), container);
            var loggedOut = 0;
            container.Resolve<LoggedOutSignal>().Event += () => loggedOut++;

            // A zero-length pause is under the one-second threshold, so the wait below should end
            // on its bound with no sign-out.
            Suspend(0);
            Until(() => loggedOut > 0, 30);
            Assert.Equal(0, loggedOut);

            // Over a second away: the app reloads Main, signs out and starts again.
            var loggedIn = false;
            // Added after the first sign-in, so it records only the sign-in that follows the
            // restart.
            container.Resolve<LoggedInSignal>().Event += () => loggedIn = true;
            // 1100 ms is over the one-second threshold set above, so this pause triggers the
            // refresh.
            Suspend(1100);
            var start = container.Resolve<AppSettings>().StartQuavaVio.AppScene;
            Until(() => loggedIn && Loaded(start));
            // Exactly one sign-out across both pauses: none from the short one and one from the
            // long one.
            Assert.Equal(1, loggedOut);
            Assert.True(Loaded(start));
        }

        // The device's back key, pressed and released.
        private static void PressBack()
        {
            EngineHost.SetKey(KeyCode.Escape, true);
            EngineHost.Tick();
            EngineHost.SetKey(KeyCode.Escape, false);
            EngineHost.Tick();
        }

        // The start app's scene holds a quit handler above the overlay's back button.
        private static void QuitHandlerIn(string scene)
        {
            // Make builds the handler on a root object left inactive, so it runs nothing until
            // RunScene activates it inside the scene.
            var handler = Make<AndroidQuitHandler>();
            Set(handler, "_priority", 1);
            SceneManager.MoveGameObjectToScene(handler.gameObject, SceneManager.GetSceneByName(scene));
            RunScene(handler);
        }

        [Fact]
        public void TheBackKey_StepsTheHistoryBack_AndOnTheStartAppQuits()
        {
            var container = SignedIn(_server, NewUser("back"));
            var settings = container.Resolve<AppSettings>();
            var start = settings.StartQuavaVio.AppScene;
            Until(() => Loaded(start) && Loaded(settings.OverlayScene));
            var quitting = false;
            container.Resolve<AppWillQuitSignal>().Event += () => quitting = true;
            // The overlay's top bar, its back button answering the back key.
            var bar = Make<TopBarView>();
            var back = Get<Button>(bar, "_backButton").gameObject;
            Set(back.AddComponent<AndroidBackButton>(), "_renderer", back.AddComponent<CanvasRenderer>());
            // The bar is moved into the loaded overlay scene before RunScene activates it, so it
            // runs there.
            SceneManager.MoveGameObjectToScene(bar.gameObject, SceneManager.GetSceneByName(settings.OverlayScene));
            RunScene(bar);

            container.Resolve<LaunchAppCommand>().Execute(container.Resolve<AllSeldeTra>().ShopApp, null);
            // Waiting for the start scene to unload makes sure the back key is pressed from the
            // shop app.
            Until(() => Loaded(container.Resolve<AllSeldeTra>().ShopApp.AppScene) && !Loaded(start));
            PressBack();
            Until(() => Loaded(start));
            Assert.True(Loaded(start));
            // Going back to the start app leaves no history, which is why the next back press
            // quits.
            Assert.False(container.Resolve<HistoryController>().HasHistory());
            Assert.False(quitting);

            QuitHandlerIn(start);
            PressBack();
            // Checked right after the presses: the quit signal has to fire within PressBack's two
            // ticks.
            Assert.True(quitting);
        }
    }
}
