using System;
using System.Text.RegularExpressions;
using CalvaVan.Utils;
using Common.User;
using Dalton;
using GalnoRex.Signals;
using RSG;
using UnityEngine;
using Zenject;

namespace GalnoRex
{
    /// <summary>
    /// Signs the player in through the sign-in service and hands its session to the game server.
    /// The session token is kept in PlayerPrefs, so the next start signs in without the login
    /// screen; without one the login scene is shown until its pages sign in or register.
    /// </summary>
    public class LoginController
    {
        [Serializable]
        public class Settings
        {
            public string LoginScene;
        }

        private const string SessionTokenKey = "login.sessionToken";
        // The old login pages' rules: usernames of 6 characters or more, 7-character reset codes.
        private const int MinUserNameLength = 6;
        private static readonly Regex EmailPattern = new Regex(@"^[^@\s]+@[^@\s]+\.[^@\s]+$");
        private static readonly Regex TokenPattern = new Regex(@"^\w{7}$");

        private readonly Settings _settings;
        private readonly DaltonService _daltonService;
        private readonly BackendService _backendService;
        private readonly PlayerController _playerController;
        private readonly SceneLoader _sceneLoader;
        private readonly LoggedInSignal.Trigger _loggedInTrigger;
        private readonly LoggedOutSignal.Trigger _loggedOutTrigger;
        private Promise _loginPromise;

        [Inject]
        public LoginController(Settings settings, DaltonService daltonService, BackendService backendService,
            PlayerController playerController, SceneLoader sceneLoader,
            LoggedInSignal.Trigger loggedInTrigger, LoggedOutSignal.Trigger loggedOutTrigger)
        {
            _settings = settings;
            _daltonService = daltonService;
            _backendService = backendService;
            _playerController = playerController;
            _sceneLoader = sceneLoader;
            _loggedInTrigger = loggedInTrigger;
            _loggedOutTrigger = loggedOutTrigger;
        }

        #region Session

        /// <summary>
        /// Resolves once signed in, the player state synced and LoggedIn fired.
        /// </summary>
        public IPromise Login()
        {
            if (_loginPromise != null)
            {
                return _loginPromise;
            }
            var promise = _loginPromise = new Promise();
            var token = PlayerPrefs.GetString(SessionTokenKey, null);
            if (string.IsNullOrEmpty(token))
            {
                ShowLoginScene();
            }
            else
            {
                // A session the service no longer knows is forgotten: the player logs in again.
                Debug.Log("[LoginController] signing in with the stored session");
                SignIn(_daltonService.LoginWithToken(token).Catch(ex =>
                {
                    PlayerPrefs.DeleteKey(SessionTokenKey);
                    ShowLoginScene();
                }));
            }
            return promise;
        }

        /// <summary>
        /// forgetUser false keeps the stored session, so the next Login signs in again silently.
        /// </summary>
        public IPromise Logout(bool forgetUser = true)
        {
            // Fired while still signed in, so listeners can save to the player's profile.
            _loggedOutTrigger.Fire();
            _daltonService.Logout();
            _backendService.AuthToken = null;
            // A sign-in still waiting is dropped: the next Login starts a new one.
            _loginPromise = null;
            if (forgetUser)
            {
                PlayerPrefs.DeleteKey(SessionTokenKey);
            }
            return Promise.Resolved();
        }

        #endregion

        #region Login and registration pages

        public void ExecuteLoginRequest(LoginRequest request)
        {
            SignIn(_daltonService.Login(request.Username, request.Pin));
        }

        /// <summary>
        /// Rejects when the username is malformed or taken.
        /// </summary>
        public IPromise ClaimUserName(RegistrationRequest request)
        {
            return _daltonService.ClaimUsername(request.Username);
        }

        public void FinishRegisterRequest(RegistrationRequest request)
        {
            SignIn(_daltonService.Register(request.Username, request.Email, request.Password));
        }

        public bool IsValidUserName(string userName)
        {
            return userName != null && userName.Trim().Length >= MinUserNameLength;
        }

        public bool IsValidEmail(string email)
        {
            return email != null && EmailPattern.IsMatch(email.Trim());
        }

        public bool IsValidToken(string token)
        {
            return token != null && TokenPattern.IsMatch(token);
        }

        #endregion

        /// <summary>
        /// A failure has already reached the pages through the Dalton, backend or network error signals.
        /// </summary>
        private void SignIn(IPromise<string> session)
        {
            session
                .Then(token =>
                {
                    // The profile is the signed-in user's from here on (ProfileManager follows the service's username).
                    PlayerPrefs.SetString(SessionTokenKey, token);
                    _backendService.AuthToken = token;
                    return _playerController.SyncPlayerState();
                })
                .Then(() =>
                {
                    _loggedInTrigger.Fire();
                    var promise = _loginPromise;
                    _loginPromise = null;
                    promise?.Resolve();
                })
                .Catch(ex => Debug.LogWarning("[LoginController] not signed in: " + ex.Message));
        }

        /// <summary>
        /// Loaded alone, so the overlay of a running app does not stay over it.
        /// </summary>
        private void ShowLoginScene()
        {
            Debug.Log("[LoginController] no session: loading the login scene");
            _sceneLoader.LoadScene(_settings.LoginScene).Done();
        }
    }
}
