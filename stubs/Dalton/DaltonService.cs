// Stand-in for the Dalton/Melvevia sign-in service client: the service itself, answering from its own store, a JSON
// file that every device reaches (SELDETRA_SIGNIN, else signin-service.json beside the devices' data folder,
// Application.persistentDataPath); only the session is the device's. It creates accounts
// (unique usernames, PINs kept hashed), signs them in (each account has one session token that the game hands to its
// backend, so the same account is the same player there), issues and checks the parent e-mail confirmation codes and
// the PIN reset codes ("mailed" into the store's outbox, where a test can read them), keeps display names, and answers
// the display-name word lists per locale. Calls settle at once. A failure fires the matching signal, then
// GenericErrorSignal (the one the login pages show), then rejects with a DaltonException.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Dalton.Response;
using Dalton.Response.ErrorVO;
using Dalton.Signals;
using GalnoRex.Content;
using Newtonsoft.Json;
using RSG;

namespace Dalton
{
    /// <summary>
    /// Each call reads the whole store afresh with Load, which gives a new Store holding only the
    /// English word list when the file is missing, and each call that changes something writes the
    /// whole store back with Save. The instance keeps only three values of its own: _session is the
    /// signed-in account's token, which CurrentAccount matches against the stored accounts;
    /// _resetEmail is set by GetResetToken, let through by the next UpdatePassword and cleared by
    /// Logout; _locale picks the word list. Usernames and e-mails are compared trimmed and without
    /// regard to case, and so are the codes that EmailConfirm and GetResetToken check. A PIN is
    /// stored as the hex SHA-256 of the trimmed lower-case username, a colon and the PIN. GetUser,
    /// EmailConfirm, GetDisplayName and SetDisplayName reject as not signed in until Register,
    /// Login or LoginWithToken has set the session. A PIN reset runs RequestPasswordResetToken,
    /// then GetResetToken, then UpdatePassword.
    /// </summary>
    public class DaltonService
    {
        public const string StoreFile = "signin-service.json";
        public const int CoppaDays = 14;
        public static readonly TimeSpan ResetCodeLifetime = TimeSpan.FromHours(24);

        public class Account
        {
            public string username, pinHash, email, emailCode, displayName, token, locale;
            public bool emailConfirmed;
            public DateTimeOffset created;
            public DateTimeOffset? coppaExpiration;
        }

        public class ResetCode
        {
            public string code, email;
            public DateTimeOffset expires;
        }

        public class Mail
        {
            public string to, subject, body, code;
            public DateTimeOffset sent;
        }

        public class Store
        {
            public List<Account> accounts = new List<Account>();
            public List<ResetCode> resetCodes = new List<ResetCode>();
            public List<Mail> mails = new List<Mail>();
            public Dictionary<string, NamesVO> words = new Dictionary<string, NamesVO>
            {
                ["en"] = new NamesVO
                {
                    firstNames = new List<string> { "Brave", "Swift", "Clever", "Mighty", "Silent", "Golden", "Lucky", "Wild", "Bright", "Noble", "Fierce", "Sneaky" },
                    middleNames = new List<string> { "Tiger", "Falcon", "Dragon", "Wolf", "Panther", "Knight", "Ninja", "Comet", "Shark", "Fox", "Eagle", "Blade" },
                },
            };
        }

        private readonly GenericErrorSignal.Trigger _genericError;
        private readonly IdentityNotFoundSignal.Trigger _identityNotFound;
        private readonly InvalidCredentialsSignal.Trigger _invalidCredentials;
        private readonly IdentityAlreadyInUseSignal.Trigger _identityInUse;
        private readonly IdentityValidationFailedSignal.Trigger _validationFailed;
        private string _session;
        private string _resetEmail;
        private string _locale = "en";

        public DaltonService(GenericErrorSignal.Trigger genericError = null, IdentityNotFoundSignal.Trigger identityNotFound = null,
            InvalidCredentialsSignal.Trigger invalidCredentials = null, IdentityAlreadyInUseSignal.Trigger identityInUse = null,
            IdentityValidationFailedSignal.Trigger validationFailed = null)
        {
            _genericError = genericError;
            _identityNotFound = identityNotFound;
            _invalidCredentials = invalidCredentials;
            _identityInUse = identityInUse;
            _validationFailed = validationFailed;
        }

        public static string StorePath
        {
            get
            {
                var path = Environment.GetEnvironmentVariable("SELDETRA_SIGNIN");
                return string.IsNullOrEmpty(path)
                    ? Path.Combine(Path.GetDirectoryName(Path.TrimEndingDirectorySeparator(UnityEngine.Application.persistentDataPath)), StoreFile)
                    : path;
            }
        }

        // The signed-in session's token (null when signed out): the game's backend auth token.
        public string Username => CurrentAccount(Load())?.username;
        public string Displayname => CurrentAccount(Load())?.displayName;

        #region Accounts and sessions

        // Checks a username before registration: well-formed and not taken.
        public IPromise ClaimUsername(string username)
        {
            var store = Load();
            var error = UsernameError(store, username);
            return error != null ? Promise.Rejected(error) : Promise.Resolved();
        }

        // Creates the account, mails the parent's confirmation code, signs in; resolves with the session token.
        public IPromise<string> Register(string username, string email, string pin)
        {
            var store = Load();
            var error = UsernameError(store, username)
                ?? (IsEmail(email) ? null : Raise(_validationFailed, "identity_validation_failed", "That is not an e-mail address."))
                ?? (IsPin(pin) ? null : Raise(_validationFailed, "identity_validation_failed", "The PIN must be 4 digits."));
            if (error != null)
            {
                return Rejected<string>(error);
            }
            var now = DateTimeOffset.Now;
            var account = new Account
            {
                username = username.Trim(), pinHash = Hash(username, pin), email = email.Trim(), created = now,
                coppaExpiration = now.AddDays(CoppaDays), token = NewCode(32), locale = _locale,
            };
            store.accounts.Add(account);
            IssueEmailCode(store, account);
            return SignIn(store, account);
        }

        public IPromise<string> Login(string username, string pin)
        {
            var store = Load();
            var account = Find(store, username);
            if (account == null || account.pinHash != Hash(username, pin))
            {
                return Fail<string>(_invalidCredentials, "invalid_credentials", "Wrong username or PIN.");
            }
            return SignIn(store, account);
        }

        // Signs in again with a session token kept from an earlier sign-in.
        public IPromise<string> LoginWithToken(string token)
        {
            var store = Load();
            var account = store.accounts.FirstOrDefault(a => token != null && a.token == token);
            if (account == null)
            {
                return Fail<string>(_invalidCredentials, "invalid_credentials", "The session has ended. Please log in.");
            }
            return SignIn(store, account);
        }

        public void Logout()
        {
            _session = null;
            _resetEmail = null;
        }

        public IPromise<UserVO> GetUser()
        {
            var account = CurrentAccount(Load());
            if (account == null)
            {
                return NotSignedIn<UserVO>();
            }
            return Promise<UserVO>.Resolved(new UserVO
            {
                username = account.username, email = account.email, emailConfirmed = account.emailConfirmed,
                coppaExpiration = account.coppaExpiration,
            });
        }

        #endregion

        #region E-mail confirmation, lost username, PIN reset

        public IPromise EnsureEmailExists(string email)
        {
            return WithEmail(Load(), email).Any() ? Promise.Resolved() : EmailNotFound();
        }

        // Mails a new confirmation code to the unconfirmed accounts with this e-mail.
        public IPromise RequestResendValidationCode(string email)
        {
            var store = Load();
            var accounts = WithEmail(store, email).ToList();
            if (accounts.Count == 0)
            {
                return EmailNotFound();
            }
            accounts.Where(a => !a.emailConfirmed).ToList().ForEach(a => IssueEmailCode(store, a));
            return Promise.Resolved();
        }

        // Confirms the signed-in account's e-mail with the code mailed last.
        public IPromise EmailConfirm(string code)
        {
            var store = Load();
            var account = CurrentAccount(store);
            if (account == null)
            {
                return Fail(_invalidCredentials, "invalid_credentials", "Not signed in.");
            }
            if (account.emailConfirmed)
            {
                return Promise.Resolved();
            }
            if (string.IsNullOrEmpty(code) || !string.Equals(code.Trim(), account.emailCode, StringComparison.OrdinalIgnoreCase))
            {
                return Fail(_validationFailed, "parent_error_wrong_code", "The code is not right.");
            }
            account.emailConfirmed = true;
            account.emailCode = null;
            Save(store);
            return Promise.Resolved();
        }

        // Mails the usernames registered with this e-mail.
        public IPromise RequestUsernames(string email)
        {
            var store = Load();
            var names = WithEmail(store, email).Select(a => a.username).ToList();
            if (names.Count == 0)
            {
                return EmailNotFound();
            }
            SendMail(store, email, "Your usernames", string.Join("\n", names), null);
            return Promise.Resolved();
        }

        public IPromise RequestPasswordResetToken(string email)
        {
            var store = Load();
            if (!WithEmail(store, email).Any())
            {
                return EmailNotFound();
            }
            var reset = new ResetCode { code = NewCode(7), email = email.Trim(), expires = DateTimeOffset.Now + ResetCodeLifetime };
            store.resetCodes.RemoveAll(r => r.expires < DateTimeOffset.Now || Same(r.email, email));
            store.resetCodes.Add(reset);
            SendMail(store, reset.email, "Reset your PIN", "Your reset code: " + reset.code, reset.code);
            return Promise.Resolved();
        }

        // Trades a mailed reset code for a reset token; the service keeps it to allow the next UpdatePassword.
        public IPromise<string> GetResetToken(string code)
        {
            var store = Load();
            var reset = store.resetCodes.FirstOrDefault(r => code != null && r.expires >= DateTimeOffset.Now
                && string.Equals(r.code, code.Trim(), StringComparison.OrdinalIgnoreCase));
            if (reset == null)
            {
                return Fail<string>(_validationFailed, "reset_code_invalid", "The reset code is not right or has expired.");
            }
            store.resetCodes.Remove(reset);
            Save(store);
            _resetEmail = reset.email;
            return Promise<string>.Resolved(NewCode(16));
        }

        // Sets a new PIN for an account of the e-mail whose reset token was taken (or for the signed-in account).
        public IPromise UpdatePassword(string username, string pin)
        {
            var store = Load();
            var account = Find(store, username);
            var allowed = account != null && (Same(account.email, _resetEmail) || account == CurrentAccount(store));
            if (!allowed)
            {
                return Fail(_invalidCredentials, "reset_passcode_incorrect_username_error", "That username does not belong to this e-mail.");
            }
            if (!IsPin(pin))
            {
                return Fail(_validationFailed, "identity_validation_failed", "The PIN must be 4 digits.");
            }
            account.pinHash = Hash(account.username, pin);
            _resetEmail = null;
            Save(store);
            return Promise.Resolved();
        }

        #endregion

        #region Display names

        // Chooses the locale of the word lists: the code, else its language, else English. Resolves with the one used.
        public IPromise<string> SetLocale(string langCode)
        {
            var store = Load();
            var code = (langCode ?? "").Replace('-', '_');
            var language = code.Split('_')[0];
            _locale = store.words.ContainsKey(code) ? code : store.words.ContainsKey(language) ? language : "en";
            var account = CurrentAccount(store);
            if (account != null)
            {
                account.locale = _locale;
                Save(store);
            }
            return Promise<string>.Resolved(_locale);
        }

        public IPromise<NamesVO> GetAllDisplayNames()
        {
            return Promise<NamesVO>.Resolved(Words(Load()));
        }

        public IPromise<DisplayNameResponseVO> GetDisplayName()
        {
            var account = CurrentAccount(Load());
            return account == null ? NotSignedIn<DisplayNameResponseVO>()
                : Promise<DisplayNameResponseVO>.Resolved(new DisplayNameResponseVO { displayName = account.displayName });
        }

        // names: a first-name word, a middle-name word and a 4-digit number; the display name joins them.
        public IPromise<DisplayNameResponseVO> SetDisplayName(List<string> names)
        {
            var store = Load();
            var account = CurrentAccount(store);
            if (account == null)
            {
                return NotSignedIn<DisplayNameResponseVO>();
            }
            var words = Words(store);
            if (names == null || names.Count != 3 || !words.firstNames.Contains(names[0]) || !words.middleNames.Contains(names[1])
                || names[2] == null || names[2].Length != 4 || !names[2].All(char.IsDigit))
            {
                return Fail<DisplayNameResponseVO>(_validationFailed, "identity_validation_failed", "That display name cannot be chosen.");
            }
            account.displayName = string.Concat(names);
            Save(store);
            return Promise<DisplayNameResponseVO>.Resolved(new DisplayNameResponseVO { displayName = account.displayName });
        }

        #endregion

        #region Store and helpers

        public static Store Load()
        {
            return File.Exists(StorePath) ? JsonConvert.DeserializeObject<Store>(File.ReadAllText(StorePath)) : new Store();
        }

        private static void Save(Store store)
        {
            File.WriteAllText(StorePath, JsonConvert.SerializeObject(store, Formatting.Indented));
        }

        private Account CurrentAccount(Store store)
        {
            return _session == null ? null : store.accounts.FirstOrDefault(a => a.token == _session);
        }

        private static Account Find(Store store, string username)
        {
            return store.accounts.FirstOrDefault(a => username != null && Same(a.username, username));
        }

        private static IEnumerable<Account> WithEmail(Store store, string email)
        {
            return store.accounts.Where(a => email != null && Same(a.email, email));
        }

        private NamesVO Words(Store store)
        {
            return store.words.TryGetValue(_locale, out var words) ? words : store.words["en"];
        }

        private IPromise<string> SignIn(Store store, Account account)
        {
            _session = account.token;
            Save(store);
            return Promise<string>.Resolved(account.token);
        }

        private Exception UsernameError(Store store, string username)
        {
            if (string.IsNullOrWhiteSpace(username) || username.Trim().Length < 3 || !username.Trim().All(char.IsLetterOrDigit))
            {
                return Raise(_validationFailed, "identity_validation_failed", "A username has at least 3 letters or digits.");
            }
            return Find(store, username) != null ? Raise(_identityInUse, "identity_already_in_use", "That username is taken.") : null;
        }

        private void IssueEmailCode(Store store, Account account)
        {
            account.emailCode = NewCode(10);
            SendMail(store, account.email, "Confirm your child's account " + account.username, "Your code: " + account.emailCode, account.emailCode);
        }

        private static void SendMail(Store store, string to, string subject, string body, string code)
        {
            store.mails.Add(new Mail { to = to.Trim(), subject = subject, body = body, code = code, sent = DateTimeOffset.Now });
            Save(store);
        }

        private static bool Same(string a, string b)
        {
            return a != null && b != null && string.Equals(a.Trim(), b.Trim(), StringComparison.OrdinalIgnoreCase);
        }

        private static bool IsEmail(string email)
        {
            var at = email?.Trim().IndexOf('@') ?? -1;
            return at > 0 && email.Trim().IndexOf('.', at) > at + 1 && !email.Trim().EndsWith(".");
        }

        private static bool IsPin(string pin)
        {
            return pin != null && pin.Length == 4 && pin.All(char.IsDigit);
        }

        private static string Hash(string username, string pin)
        {
            return Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(username.Trim().ToLowerInvariant() + ":" + pin)));
        }

        // Upper-case letters and digits, without the look-alikes 0/O and 1/I.
        private static string NewCode(int length)
        {
            const string chars = "ABCDEFGHJKLMNPQRSTUVWXYZ23456789";
            return new string(Enumerable.Range(0, length).Select(_ => chars[RandomNumberGenerator.GetInt32(chars.Length)]).ToArray());
        }

        private IPromise<T> NotSignedIn<T>()
        {
            return Fail<T>(_invalidCredentials, "invalid_credentials", "Not signed in.");
        }

        private IPromise EmailNotFound()
        {
            return Fail(_identityNotFound, "error_failed_email", "No account uses that e-mail address.");
        }

        private IPromise Fail(object trigger, string code, string message)
        {
            return Promise.Rejected(Raise(trigger, code, message));
        }

        private IPromise<T> Fail<T>(object trigger, string code, string message)
        {
            return Rejected<T>(Raise(trigger, code, message));
        }

        private static IPromise<T> Rejected<T>(Exception error)
        {
            var rejected = new Promise<T>();
            rejected.Reject(error);
            return rejected;
        }

        private Exception Raise(object trigger, string code, string message)
        {
            var error = new Error { error = code, message = message };
            (trigger as Zenject.Signal<Error>.TriggerBase)?.Fire(error);
            _genericError?.Fire(error);
            return new DaltonException(error);
        }

        #endregion
    }
}
