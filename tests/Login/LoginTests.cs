/*
 * Runs the whole app against a stub game server to check sign-in. In the first test, a first start
 * registers a new account through the login controller, then a second start, with no new device
 * between them, signs in from the stored session. In the second test, the server goes away between
 * start-up and registration, and the error app's recovery completes sign-in once a new server
 * listens on the same port. Each test gets its own server and device, and Dispose stops the app
 * before the server.
 */
using System;
using Common.Signals;
using Common.User;
using GalnoRex;
using GalnoRex.Signals;
using RSG;
using SeldeTra.Stubs.GameServer;
using Xunit;
using static SeldeTra.Tests.App;

namespace SeldeTra.Tests.Login
{
    public class LoginTests : IDisposable
    {
        private readonly GameServer _server = new GameServer(0);

        public LoginTests()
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
        public void StoredSession_FromAnEarlierRegistration_SignsInWithoutTheLoginScene_AndLaunchesTheStartApp()
        {
            // First start: the terms accepted, no session, the login scene until the registration pages finish.
            var container = App.Start(_server);
            // A counter rather than a flag, so a second LoggedInSignal would fail the equality
            // below.
            var loggedIn = 0;
            container.Resolve<LoggedInSignal>().Event += () => loggedIn++;
            container.Resolve<Common.TermsAndPrivacyController>().HasAcceptedTermsAndConditions = true;
            Until(() => Loaded("Login"));
            // The cast gives access to CurState; the login stays pending while the registration
            // pages are open.
            var login = (Promise)container.Resolve<LoginController>().Login();
            Assert.Equal(PromiseState.Pending, login.CurState);
            var user = NewUser("reg");
            // Finishing registration is what settles the pending login above.
            container.Resolve<LoginController>().FinishRegisterRequest(new RegistrationRequest { Username = user, Email = user + "@example.test", Password = "1234" });
            Settle(login);
            Assert.Equal(1, loggedIn);

            // The next start signs in with the stored session: no login scene, the player's state synced, the start app.
            container = App.Start(_server);
            // Handlers are added to the second container before its start scene is awaited, so the
            // launch and start signals are not missed.
            SeldeTraSettings launched = null;
            var started = false;
            container.Resolve<QuavaVioDidLaunchSignal>().Event += app => launched = app;
            container.Resolve<AppDidStartSignal>().Event += () => started = true;
            var settings = container.Resolve<AppSettings>();
            Until(() => Loaded(settings.StartQuavaVio.AppScene));
            Assert.True(started);
            Assert.False(Loaded("Login"));
            // The stored session carries the registered username into the second start.
            Assert.Equal(user, container.Resolve<Dalton.DaltonService>().Username);
            // Credits are compared with the server's own record for the token the backend now
            // holds, checking that the player's state was synced.
            Assert.Equal(_server.Player(container.Resolve<BackendService>().AuthToken).Me.credits, container.Resolve<PlayerController>().GetCredits());
            Assert.Same(settings.StartQuavaVio, launched);
            Assert.True(Loaded(settings.OverlayScene));
            Assert.True(Loaded(settings.StartQuavaVio.AppScene));

        }

        [Fact]
        public void PlayersStateNotFetched_DoesNotSignIn_TheErrorAppsRecoveryThenDoes()
        {
            var container = App.Start(_server);
            var loggedIn = false;
            container.Resolve<LoggedInSignal>().Event += () => loggedIn = true;
            container.Resolve<Common.TermsAndPrivacyController>().HasAcceptedTermsAndConditions = true;
            var settings = container.Resolve<AppSettings>();
            Until(() => Loaded("Login"));

            // The server goes away after the start: the account is made, its state can't be fetched.
            _server.Dispose();
            var user = NewUser("off");
            container.Resolve<LoginController>().FinishRegisterRequest(new RegistrationRequest { Username = user, Email = user + "@example.test", Password = "1234" });
            // With the server gone, the failed state fetch leads to the error app rather than
            // sign-in.
            Until(() => Loaded(settings.ErrorApp.AppScene));
            Assert.False(loggedIn);
            Assert.False(Loaded(settings.StartQuavaVio.AppScene));

            // The server back, the error app's recovery signs in with the session and opens the start app.
            using (var again = new GameServer(_server.Port))
            {
                again.Start();
                // The new server above reuses the old port, so recovery reaches it with the same
                // session.
                container.Resolve<AppController>().RecoverFromError(null);
                Until(() => Loaded(settings.StartQuavaVio.AppScene));
                Assert.True(loggedIn);
                Assert.Equal(1000, container.Resolve<PlayerController>().GetCredits());
            }
        }
    }
}
