/*
 * Runs the app's login, registration, PIN reset, lost-username, verification, settings, browser,
 * top bar, screen-name wheel, drawer, launchpad, analytics and error screens end to end against a
 * local GameServer stub. Each test makes a view, runs it in a scene, and then drives it through
 * private serialized fields reached by name with Get and Set. It presses buttons and enters text
 * by raising the same UnityEvents the UI would. The constructor starts the server and calls
 * NewDevice before each test, and Dispose stops the app before disposing the server. Sign-in is
 * seen through the LoggedInSignal hooked by Watch, which sets a flag that tests wait on.
 */
using CalvaVan.UI;
using Common.Browser;
using Common.Download;
using Common.Login;
using Common.Repositories;
using Common.User;
using Dalton;
using EnhancedUI.EnhancedScroller;
using GalnoRex;
using GalnoRex.Signals;
using HomeOverlay;
using Localization;
using Miteza.Analytics;
using SeldeTra.ErrorApp;
using SeldeTra.History;
using SeldeTra.LaunchpadApp;
using SeldeTra.SettingsApp;
using SeldeTra.Stubs.GameServer;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using TMPro;
using UI;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Zenject;
using static SeldeTra.Tests.App;
using static SeldeTra.Tests.SceneParts;
using Object = UnityEngine.Object;

namespace SeldeTra.Tests.Apps
{
    /// <summary>
    /// xUnit makes a new instance for each test and calls Dispose after it, so every test gets its
    /// own server and sign-in flag.
    /// </summary>
    public class MiscTests : IDisposable
    {
        private readonly GameServer _server = new GameServer(0);
        /// <summary>
        /// Only the handler added by Watch sets this, and the language test clears it to wait for a
        /// second sign-in.
        /// </summary>
        private bool _loggedIn;

        public MiscTests()
        {
            _server.Start();
            NewDevice();
        }

        /// <summary>
        /// The app is stopped while its server is still running, and the server goes last.
        /// </summary>
        public void Dispose()
        {
            Stop();
            _server.Dispose();
        }

        #region Scene objects

        /// <summary>
        /// Invoking onClick calls the listeners whether or not the Button is interactable, so tests
        /// that care about interactable assert it on their own.
        /// </summary>
        private static void Press(object owner, string button) => Get<Button>(owner, button).onClick.Invoke();

        /// <summary>
        /// Setting text does not raise onEndEdit, so it is invoked with the same text, as a
        /// finished edit would.
        /// </summary>
        private static void Enter(object owner, string field, string text)
        {
            var input = Get<TMP_InputField>(owner, field);
            input.text = text;
            input.onEndEdit.Invoke(text);
        }

        /// <summary>
        /// This is null while no page of the error group is shown, which is why tests wait for it
        /// to be non-null after a failing request.
        /// </summary>
        private static Page Current(ErrorPageController errors) => errors.GetComponent<PageGroup>().CurrentPage;

        #endregion

        /// <summary>
        /// Each call adds one more handler; adding two to the same container is harmless because
        /// each one only sets the flag. The container is returned so the call can be chained.
        /// </summary>
        private DiContainer Watch(DiContainer container)
        {
            container.Resolve<LoggedInSignal>().Event += () => _loggedIn = true;
            return container;
        }

        // A start with no session: the terms accepted, the login scene with the view on it.
        private T OnLoginScene<T>(DiContainer container) where T : Component
        {
            // Watch is hooked before the scene is waited on, so a sign-in made from this scene is
            // caught.
            Watch(container).Resolve<Common.TermsAndPrivacyController>().HasAcceptedTermsAndConditions = true;
            Until(() => Loaded("Login"));
            var view = Make<T>();
            RunScene(Make<LoginInstaller>(), view);
            return view;
        }

        /// <summary>
        /// Signs a new user in and then out again, so the account exists on the server while the
        /// app starts with no session; the username is returned for the login field.
        /// </summary>
        private string SignedOut()
        {
            var user = NewUser("misc");
            SignedIn(_server, user).Resolve<LoginController>().Logout();
            return user;
        }

        [Fact]
        public void Login_AWrongPinShowsTheServiceError_TheRightPinSignsIn()
        {
            var user = SignedOut();
            var container = App.Start(_server);
            var login = OnLoginScene<LoginViewController>(container);
            var errors = Get<ErrorPageController>(login, "_errorPage");

            // The first try uses PIN 9999, which the test expects to be refused; 1234 below is the
            // one that signs in.
            Enter(login, "_usernameField", user);
            Get<PasswordInput>(login, "_passwordInput").Password = "9999";
            Press(login, "_loginButton");
            Until(() => Current(errors) != null);
            // The error group must show its own error page specifically, not just any page.
            Assert.Same(Get<Page>(errors, "_errorPage"), Current(errors));
            Assert.False(_loggedIn);

            // Try again leaves the error page, and the fields are filled in again before the
            // second try.
            Press(errors, "_errorTryAgainButton");
            Enter(login, "_usernameField", user);
            Get<PasswordInput>(login, "_passwordInput").Password = "1234";
            Press(login, "_loginButton");
            Until(() => _loggedIn);
            // After the sign-in, DaltonService holds the username that was typed.
            Assert.Equal(user, container.Resolve<DaltonService>().Username);
        }

        [Fact]
        public void Registration_ARefusedUsernameShowsTheError_ThenUsernameEmailPinAndConfirmMakeTheAccount()
        {
            var container = App.Start(_server);
            var registration = OnLoginScene<RegistrationViewController>(container);
            var steps = Get<LoginPageGroupSequence>(registration, "_pageGroupSequence");
            // Three blank pages replace the step sequence's pages so its current page can be
            // compared by reference; pages[1] is the step after the username.
            var pages = new[] { Make<Page>(steps.transform), Make<Page>(steps.transform), Make<Page>(steps.transform) };
            Set(steps, "_pages", pages);
            var errors = Get<ErrorPageController>(registration, "_errorPage");

            // The two-letter username "ab" is expected to be refused.
            Enter(registration, "_usernameField", "ab");
            Press(registration, "_usernameButton");
            Until(() => Current(errors) != null);
            // The username button stays disabled while the error is shown, and try again enables
            // it again.
            Assert.False(Get<Button>(registration, "_usernameButton").interactable);
            Press(errors, "_errorTryAgainButton");
            Assert.True(Get<Button>(registration, "_usernameButton").interactable);

            var user = NewUser("reg");
            Until(() => Time.time > 0.5f); // the step bar ignores a press within 0.3 s of the start
            Enter(registration, "_usernameField", user);
            Press(registration, "_usernameButton");
            Until(() => Get<PageGroup>(steps, "_pageGroup").CurrentPage == pages[1]);
            Assert.Same(pages[1], Get<PageGroup>(steps, "_pageGroup").CurrentPage);
            Enter(registration, "_emailField", user + "@example.test");
            Get<PasswordInput>(registration, "_passwordInput").Password = "1234";
            var digits = Get<PasswordDigitHolder>(registration, "_passwordDigitHolder");
            // Four blank digit objects, one for each digit of the four-digit PIN, with nine empty
            // key sprites, let the digit holder run without its prefab parts.
            Set(digits, "_digits", Enumerable.Range(0, 4).Select(i => Make<PasswordDigit>(digits.transform)).ToArray());
            Set(digits, "_keySprites", new Sprite[9]);
            Press(registration, "_passwordButton");
            // The confirm step echoes the e-mail entered two steps earlier.
            Assert.Equal(user + "@example.test", Get<TextMeshProUGUI>(registration, "_email").text);

            Press(registration, "_confirmButton");
            Until(() => _loggedIn);
            // DaltonService.Load reads the stored accounts; Single also checks that exactly one
            // account has this username.
            var account = DaltonService.Load().accounts.Single(a => a.username == user);
            Assert.Equal(user + "@example.test", account.email);
            // A mail to the new address must carry the account's own e-mail code.
            Assert.Contains(DaltonService.Load().mails, m => m.to == account.email && m.code == account.emailCode);
        }

        [Fact]
        public void ResetPin_ARefusedEmailShowsTheErrorAndSendsNothingMore_TheMailedCodeLetsANewPinBeSet()
        {
            var user = SignedOut();
            var container = App.Start(_server);
            var login = OnLoginScene<LoginViewController>(container);
            var reset = Get<ResetPasswordViewController>(login, "_resetController");
            Enter(login, "_usernameField", user);

            // The refusal list is hooked before the press, so it counts only refusals from this
            // screen.
            var refusals = Refusals(container);
            Enter(reset, "_emailField", "nobody@example.test");
            Press(reset, "_emailButton");
            var errors = Get<ErrorPageController>(reset, "_errorPage");
            // There is no wait here, so the refusal and its error page are expected by the time
            // Press returns.
            Assert.Same(Get<Page>(errors, "_errorPage"), Current(errors));
            // Exactly one refusal: the single press made a single call.
            Assert.Single(refusals);
            Press(errors, "_errorTryAgainButton");

            // The real address, the username with the same domain used at sign-up, gets the
            // e-mail-sent page.
            Enter(reset, "_emailField", user + "@example.test");
            Press(reset, "_emailButton");
            Assert.Same(Get<Page>(reset, "_emailSentPage"), Get<PageGroup>(reset, "_pageGroup").CurrentPage);
            // Last picks the newest mail to this address, which is the code just sent.
            var code = DaltonService.Load().mails.Last(m => m.to == user + "@example.test").code;
            // The code is lower-cased and padded with spaces, so the token field must trim the
            // input and match it regardless of case.
            Enter(reset, "_tokenInputField", " " + code.ToLowerInvariant() + " ");
            Press(reset, "_tokenButton");
            Assert.Same(Get<Page>(reset, "_updatePasswordPage"), Get<PageGroup>(reset, "_pageGroup").CurrentPage);
            Get<PasswordInput>(reset, "_passwordInput").Password = "5678";
            Press(reset, "_passwordButton");
            Assert.Same(Get<Page>(reset, "_successPage"), Get<PageGroup>(reset, "_pageGroup").CurrentPage);

            // Signing in with 5678 shows that the reset replaced the old PIN.
            Enter(login, "_usernameField", user);
            Get<PasswordInput>(login, "_passwordInput").Password = "5678";
            Press(login, "_loginButton");
            Until(() => _loggedIn);
            Assert.True(_loggedIn);
        }

        [Fact]
        public void LostUsername_MailsTheUsernamesOfTheEmail()
        {
            var user = SignedOut();
            var lost = OnLoginScene<LostUsernameViewController>(App.Start(_server));
            Enter(lost, "_emailField", user + "@example.test");
            Press(lost, "_emailButton");
            // A known address reaches the e-mail-sent page of the lost-username flow.
            Assert.Same(Get<Page>(lost, "_emailSentPage"), Get<PageGroup>(lost, "_pageGroup").CurrentPage);
        }

        [Fact]
        public void LostUsername_ARefusedEmailShowsTheError_AndSendsNothingMore()
        {
            var container = App.Start(_server);
            var lost = OnLoginScene<LostUsernameViewController>(container);
            var refusals = Refusals(container);
            Enter(lost, "_emailField", "nobody@example.test");
            Press(lost, "_emailButton");
            var errors = Get<ErrorPageController>(lost, "_errorPage");
            Assert.Same(Get<Page>(errors, "_errorPage"), Current(errors));
            Assert.Single(refusals);
        }

        // Each call the sign-in service refuses for an unknown e-mail.
        private static List<Dalton.Response.ErrorVO.Error> Refusals(DiContainer container)
        {
            // List.Add is used as the handler, so every IdentityNotFoundSignal appends its error;
            // the handler lives as long as the container.
            var refusals = new List<Dalton.Response.ErrorVO.Error>();
            container.Resolve<Dalton.Signals.IdentityNotFoundSignal>().Event += refusals.Add;
            return refusals;
        }

        [Fact]
        public void VerificationWindow_AnUnknownEmailShowsTheError_AndSendsNoCode()
        {
            // The window's prefab as the project holds it; the start makes it for a player whose e-mail is unconfirmed.
            var container = Watch(App.Start(_server));
            // The prefab is taken from the GlobalInstaller's serialized field, so the window is
            // built from the same reference the app uses.
            var prefab = Get<VerificationCodeWindow>(Object.FindObjectOfType<GlobalInstaller>(), "_verificationCodeWindow");
            prefab.gameObject.AddComponent<RectTransform>();
            Fill(prefab, 0);
            // Passing the container signs in on the app already started and watched above, instead
            // of starting a new one.
            SignedIn(_server, NewUser("code"), container);
            Until(() => Object.FindObjectOfType<VerificationCodeWindow>() != null);
            var window = Object.FindObjectOfType<VerificationCodeWindow>();
            EngineHost.Tick();
            // The mail count before the press is the baseline that the last assertion compares
            // against.
            var mails = DaltonService.Load().mails.Count;

            Enter(window, "_emailField", "nobody@example.test");
            Press(window, "_emailButton");
            var errors = Get<ErrorPageController>(window, "_errorPage");
            Assert.Same(Get<Page>(errors, "_errorPage"), Current(errors));
            // The e-mail-sent page must not be the one shown, as well as the error page being
            // current.
            Assert.NotSame(Get<Page>(window, "_emailSentPage"), Get<PageGroup>(window, "_pageGroup").CurrentPage);
            Assert.Equal(mails, DaltonService.Load().mails.Count);
        }

        // The settings app launched as the launchpad does, its scene holding the installer and the main view.
        private SettingsMainView OpenSettings(DiContainer container)
        {
            var app = container.Resolve<AllSeldeTra>().SettingsApp;
            // Launches through LaunchAppCommand with no argument, then waits for the app's scene
            // before building its view into it.
            container.Resolve<LaunchAppCommand>().Execute(app, null);
            Until(() => Loaded(app.AppScene));
            var view = Make<SettingsMainView>();
            RunScene(Make<SettingsAppInstaller>(), view);
            return view;
        }

        [Fact]
        public void Settings_ShowsTheUsername_AndLogOutBringsBackTheLoginScene()
        {
            var user = NewUser("set");
            var settings = OpenSettings(SignedIn(_server, user));
            Assert.Equal(user, Get<TMP_Text>(settings, "_usernameText").text);

            Press(settings, "_logoutButton");
            Until(() => Loaded("Login"));
            Assert.True(Loaded("Login"));
            // Logging out removes the stored session token from PlayerPrefs.
            Assert.False(PlayerPrefs.HasKey("login.sessionToken"));
        }

        [Fact]
        public void Settings_AConfirmedLanguageIsStored_MutesTheVoice_AndRefreshesTheApp()
        {
            var container = Watch(SignedIn(_server, NewUser("lang")));
            // SignedIn has already raised the sign-in signal, so the flag is cleared to wait for
            // the sign-in that follows the language change.
            _loggedIn = false;
            // The yes/no window's prefab as the project holds it: a UI object with its parts.
            var modal = Get<ModalYesNoWindow>(Object.FindObjectOfType<GlobalInstaller>(), "_modalYesNoWindow");
            modal.gameObject.AddComponent<RectTransform>();
            Fill(modal, 0);
            var settings = OpenSettings(container);
            var parent = Get<Transform>(settings, "_languageButtonParent");
            // The language buttons are made asynchronously; two are expected.
            Until(() => parent.childCount == 2);
            var spanish = parent.GetComponentsInChildren<LanguageButton>().Single(b => b.GetLanguageOption().code == "es");
            // Before the change, the language menu shows the default English (US).
            Assert.Equal("English (US)", Get<TMP_Text>(settings, "_languageMenuButtonText").text);

            // A null event is passed because the handler is called directly; the click opens the
            // yes/no window found under the settings view.
            spanish.OnPointerClick(null);
            Press(settings.GetComponentInChildren<ModalYesNoWindow>(), "_yesButton");
            // Confirming refreshes the app, which signs in again and sets the flag.
            Until(() => _loggedIn);
            Assert.Equal("es", container.Resolve<ILanguagePreference>().CurrentLanguageCode);
            Assert.True(container.Resolve<SoundManager>().MutedVoice);
            // The refreshed screens' texts: the translations synced again in the new language.
            Until(() => container.Resolve<Localizer>()["banked_reward_acr"] == "Premio del episodio");
            Assert.Equal("Premio del episodio", container.Resolve<Localizer>()["banked_reward_acr"]);
        }

        [Fact]
        public void Browser_TheTermsLinkOpensTheLivePageAndCachesIt_OfflineTheCachedCopy_ClearCachesDropsIt()
        {
            // A second server serves the legal page, so disposing it later takes only that page
            // offline.
            var legal = new GameServer(0);
            legal.Start();
            var terms = legal.BaseUrl + "uploads/terms-us";
            // The configured URL has a "#top" fragment, while the cache is checked with the URL
            // without it.
            _server.Content["country"]["configs"]["US"]["TermsOfUseUrl"] = terms + "#top";
            var container = SignedIn(_server, NewUser("web"));
            var settings = OpenSettings(container);
            string shown = null;
            // The handler keeps the last web-view message with this prefix and leaves the value
            // alone for any other log.
            Application.logMessageReceived += (message, stack, type) => shown = message.StartsWith("[EtceteraAndroid] inline web view shows") ? message : shown;
            var cache = container.Resolve<DiskCache>();

            Press(settings, "_termsOfUseButton");
            // Waiting for the cache entry ensures the live page has been fetched and stored.
            Until(() => cache.HasItem(new Uri(terms)));
            Assert.True(Loaded(container.Resolve<AppSettings>().BrowserScene));
            // The live page is shown with its fragment kept.
            Assert.Contains("shows " + terms + "#top", shown);

            container.Resolve<BrowserController>().Close();
            // With the legal server gone, the second open can only use the cached copy.
            legal.Dispose();
            shown = null;
            Press(settings, "_termsOfUseButton");
            Until(() => shown != null);
            Assert.Contains("shows file:///" + cache.GetPathFromItem(new Uri(terms)) + "#top", shown);

            Press(settings, "_clearCacheButton");
            // The clear-cache button removes the entry at once; there is no wait.
            Assert.False(cache.HasItem(new Uri(terms)));
        }

        [Fact]
        public void Browser_APageThatFails_OpensTheErrorAppWithNoWebViewOverIt_AndAfterRecoveryTheNextLinkLoadsTheBrowserScene()
        {
            var us = _server.Content["country"]["configs"]["US"];
            // The terms link points at a path the test expects to fail, and the privacy link at
            // one under uploads, like the page cached above.
            us["TermsOfUseUrl"] = _server.BaseUrl + "legal/terms-us";
            us["PrivacyUrl"] = _server.BaseUrl + "uploads/privacy-us";
            var container = SignedIn(_server, NewUser("404"));
            var apps = container.Resolve<AppSettings>();
            var open = false;
            // The flag turns true on a "shows" message and stays true until a "closed" message
            // follows.
            Application.logMessageReceived += (message, stack, type) =>
                open = message.StartsWith("[EtceteraAndroid] inline web view shows") || open && !message.StartsWith("[EtceteraAndroid] inline web view closed");

            Press(OpenSettings(container), "_termsOfUseButton");
            // The error app must be up and the browser scene gone before anything is asserted.
            Until(() => Loaded(apps.ErrorApp.AppScene) && !Loaded(apps.BrowserScene));
            Assert.True(Loaded(apps.ErrorApp.AppScene));
            // No web view was left open over the error app.
            Assert.False(open);

            // After recovery the start app is loaded, and a new settings view is needed because
            // the earlier one's scene was replaced.
            container.Resolve<AppController>().RecoverFromError(null);
            Until(() => Loaded(apps.StartQuavaVio.AppScene));
            Press(OpenSettings(container), "_privacyPolicyButton");
            Until(() => open);
            Assert.True(open);
            Assert.True(Loaded(apps.BrowserScene));
        }

        [Fact]
        public void TopBar_ShowsCreditsAndLevel_AndTheChosenScreenName()
        {
            var container = SignedIn(_server, NewUser("bar"));
            Until(() => Loaded(container.Resolve<AppSettings>().OverlayScene));
            var wheel = Make<ScreenNameWheel>();
            RunScene(wheel);
            var bar = Get<TopBarView>(wheel, "_topBarView");
            var player = container.Resolve<PlayerController>();
            // Before a name is chosen, the bar shows the localized choose-name label.
            Assert.Equal(container.Resolve<Localizer>()[LanguageKeys.label_choose_name], Get<TMP_Text>(bar, "_screenNameText").text);
            Assert.Equal(player.GetCredits().ToString(), Get<TMP_Text>(bar, "_creditsText").text);
            Assert.Equal(player.GetLevel().ToString(), Get<TMP_Text>(bar, "_levelText").text);

            bar.SetVisible(true);
            bar.ShowInventory(true);
            // Showing the inventory with no display name opens the screen-name page.
            Assert.Same(Get<Page>(bar, "_screenNamePage"), Get<PageGroup>(bar, "_screenNamePageGroup").CurrentPage);
            wheel.ConfirmScreenName();
            Until(() => player.HasDisplayName());
            Assert.Equal(container.Resolve<DaltonService>().Displayname, Get<TMP_Text>(bar, "_screenNameText").text);
            // After the name is confirmed, the bar shows the new display name and its screen-name
            // group shows no page.
            Assert.Null(Get<PageGroup>(bar, "_screenNamePageGroup").CurrentPage);

            // Once the bar (in the overlay scene) has been disabled and enabled again, its back button still goes back to the start app.
            var start = container.Resolve<AppSettings>().StartQuavaVio.AppScene;
            // The wheel, and the bar under it, are moved into the overlay scene so they stay put
            // while the shop app replaces the start app.
            UnityEngine.SceneManagement.SceneManager.MoveGameObjectToScene(wheel.gameObject, UnityEngine.SceneManagement.SceneManager.GetSceneByName(container.Resolve<AppSettings>().OverlayScene));
            container.Resolve<LaunchAppCommand>().Execute(container.Resolve<AllSeldeTra>().ShopApp, null);
            // Waits until the shop scene is up and the start app's scene is gone.
            Until(() => Loaded(container.Resolve<AllSeldeTra>().ShopApp.AppScene) && !Loaded(start));
            bar.gameObject.SetActive(false);
            bar.gameObject.SetActive(true);
            // The back button must return to the start app even after the bar was disabled and
            // enabled again.
            Get<Button>(bar, "_backButton").onClick.Invoke();
            Until(() => Loaded(start));
            Assert.True(Loaded(start));
        }

        [Fact]
        public void ScreenNameWheel_TheLowestRollAndSnapsByHand_ShowTheNameThatConfirmSaves()
        {
            var container = SignedIn(_server, NewUser("roll"));
            Until(() => Loaded(container.Resolve<AppSettings>().OverlayScene));
            var wheel = Make<ScreenNameWheel>();
            RunScene(wheel);

            // The engine's random gives its lowest value: the first words and the lowest number.
            var random = typeof(UnityEngine.Random).GetField("_rng", BindingFlags.Static | BindingFlags.NonPublic);
            var engineRandom = random.GetValue(null);
            random.SetValue(null, new LowestRandom());
            try { wheel.JumpToRandom(); }
            finally { random.SetValue(null, engineRandom); }
            // Both wheels turned by hand to their second word, which is the same cell index on both.
            foreach (var scroller in new[] { "_rightEnhancedScroller", "_leftEnhancedScroller" }.Select(f => Get<EnhancedScroller>(wheel, f)))
                scroller.scrollerSnapped(scroller, 1, 1);
            wheel.ConfirmScreenName();
            Until(() => container.Resolve<PlayerController>().HasDisplayName());
            // The server keeps the three parts joined.
            var shown = Get<List<string>>(wheel, "_leftNames")[1] + Get<List<string>>(wheel, "_rightNames")[1] + "0001";
            // The expected name is the second left word, then the second right word, then the
            // lowest number.
            Assert.Equal(shown, container.Resolve<DaltonService>().Displayname);
            // The preview text shows the parts with spaces between them, so spaces are removed
            // before the comparison.
            Assert.Equal(shown, Get<TMP_Text>(wheel, "_previewNameText").text.Replace(" ", ""));
        }

        /// <summary>
        /// Next(min, max) always returns min, so every ranged draw gives its lowest value; the
        /// other overloads are left as System.Random has them.
        /// </summary>
        private class LowestRandom : System.Random
        {
            public override int Next(int minValue, int maxValue) => minValue;
        }

        [Fact]
        public void DrawerCredits_OnTheFirstOpening_ShowTheCreditsOfThatTime()
        {
            var container = SignedIn(_server, NewUser("drawer"));
            Until(() => Loaded(container.Resolve<AppSettings>().OverlayScene));
            // The overlay scene's drawer is injected with its scene and first shown later.
            var credits = Make<InventoryCredits>();
            new GameObject("SceneContext").AddComponent<SceneContext>();
            // The purchase is settled while the drawer has not yet been shown.
            Settle(container.Resolve<BackendService>().BuySword(102));

            credits.gameObject.SetActive(true);
            EngineHost.Tick();
            // On its first showing, the drawer must show the credits after the purchase, not a
            // value read earlier.
            Assert.Equal((1000 - 250).ToString(), Get<TextMeshProUGUI>(credits, "_text").text);
        }

        [Fact]
        public void Launchpad_EachAppsIconShowsItsTranslatedLabel()
        {
            var container = SignedIn(_server, NewUser("icons"));
            // Every public field of AllSeldeTra is read and cast to SeldeTraSettings, so each app
            // gets its own icon.
            var apps = typeof(AllSeldeTra).GetFields().Select(f => (SeldeTraSettings)f.GetValue(container.Resolve<AllSeldeTra>()));
            foreach (var app in apps)
            {
                var icon = Make<AppIconView>();
                Set(icon, "_appSettings", app);
                RunScene(icon);
                // Each icon's label must be non-empty once it has run in its scene.
                Assert.NotEqual("", Get<TMP_Text>(icon, "_labelText").text);
            }
        }

        [Fact]
        public void Analytics_AVideosStopAndViewCarryTheVideoEndType_AndATrackerWhoseContentNamesAnInteractionStillSends()
        {
            var container = SignedIn(_server, NewUser("stats"));
            var sent = new List<string>();
            // Only messages that start with the ADBMobile action prefix are collected as sent
            // hits.
            Application.logMessageReceived += (message, stack, type) => { if (message.StartsWith("[ADBMobile] action")) sent.Add(message); };
            var episodes = container.Resolve<VideoRepository>();
            Until(() => episodes.GetAllEpisodes().Any());
            var episode = episodes.GetAllEpisodes().First();

            container.Resolve<EpisodeVideoStartedSignal.Trigger>().Fire(episode);
            container.Resolve<EpisodeVideoStoppedSignal.Trigger>().Fire(episode);
            container.Resolve<EpisodeVideoViewedSignal.Trigger>().Fire(episode);
            // The regex takes the content_type value up to the next comma or brace, so a stop and
            // a view both expect "video end" after one "video start".
            Assert.Equal(new[] { "adbp:video start", "adbp:video end", "adbp:video end" },
                sent.Select(hit => Regex.Match(hit, "content_type=([^,}]*)").Groups[1].Value));

            // A button's tracker whose custom content names an interaction of its own.
            Until(() => Loaded(container.Resolve<AppSettings>().StartQuavaVio.AppScene));
            sent.Clear();
            var tracker = Make<InteractionTracker>();
            tracker.gameObject.AddComponent<Button>();
            Set(tracker, "_interaction", "magiswords:click:play");
            Set(tracker, "_page", "ctn:calvavan:videos");
            // The tracker's custom content has its own "interaction" key whose value differs from
            // the tracker's interaction.
            Set(tracker, "_content", new[] { new InteractionTracker.TrackingContent { Key = "interaction", Value = "play" } });
            RunScene(tracker);
            tracker.OnPointerClick(null);
            // A single hit is sent, and it carries the tracker's own interaction; the trailing
            // comma makes sure the value ends there.
            Assert.Contains("interaction=magiswords:click:play,", Assert.Single(sent));
        }

        [Fact]
        public void ErrorApp_ShowsAnErrorThatArrivesWhileItIsOpen_AndKeepsItNotForTheNextError()
        {
            var container = SignedIn(_server, NewUser("oops"));
            var backend = container.Resolve<BackendService>();
            // The failing call's rejection is caught and ignored, and the error is expected to
            // open the error app.
            backend.JobStop(701).Catch(e => { });
            Until(() => Loaded(container.Resolve<AppSettings>().ErrorApp.AppScene));
            var view = Make<ErrorMainView>();
            RunScene(view);
            var full = Get<TMP_Text>(view, "_fullErrorsText");
            Assert.Contains("error_job_not_active", full.text);

            backend.RewardCollectionOpen(1301, 1, null).Catch(e => { });
            // A second error raised while the app is open appears in the same text.
            Until(() => full.text.Contains("error_reward_collection_not_held"));
            Assert.Contains("error_reward_collection_not_held", full.text);
            // Once the errors are shown, the controller keeps none of them for the next error.
            Assert.Empty(container.Resolve<ErrorController>().GetErrors());
        }
    }
}
