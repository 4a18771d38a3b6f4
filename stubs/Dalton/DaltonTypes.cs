// Stand-in for the Dalton/Melvevia sign-in service client: its response VOs, error signals (Zenject 4 signals with
// a nested Trigger), country settings and bindings. Melvevia is the same service under a newer name: each Melvevia
// type derives from its Dalton type, so one object (bound to both contracts) serves both names.
using System;
using System.Collections.Generic;
using Dalton.Response.ErrorVO;
using Zenject;

namespace Dalton.Response.ErrorVO
{
    // error: a localisation key; message: the text to show when the key is unknown.
    public class Error
    {
        public string error;
        public string message;
    }
}

namespace Dalton.Response
{
    public class DisplayNameResponseVO
    {
        public string displayName;
    }

    public class UserVO
    {
        public string username;
        public string email;
        public bool emailConfirmed;
        public DateTimeOffset? coppaExpiration;

        // The day the parent must have confirmed the e-mail by; null once confirmed.
        public DateTimeOffset? GetCoppaExpirationDate()
        {
            return emailConfirmed ? null : coppaExpiration;
        }
    }

    // A failed call rejects with this; Error is what the signals carry.
    public class DaltonException : Exception
    {
        public readonly Error Error;

        public DaltonException(Error error) : base(error.error + ": " + error.message)
        {
            Error = error;
        }
    }
}

namespace GalnoRex.Content
{
    // The display-name words of one locale, as the sign-in service answers GetAllDisplayNames.
    [Serializable]
    public class NamesVO
    {
        public List<string> firstNames;
        public List<string> middleNames;
    }
}

namespace Dalton.Signals
{
    public class GenericErrorSignal : Signal<Error>
    {
        public class Trigger : TriggerBase
        {
        }
    }

    public class IdentityNotFoundSignal : Signal<Error>
    {
        public class Trigger : TriggerBase
        {
        }
    }

    public class InvalidCredentialsSignal : Signal<Error>
    {
        public class Trigger : TriggerBase
        {
        }
    }

    public class IdentityAlreadyInUseSignal : Signal<Error>
    {
        public class Trigger : TriggerBase
        {
        }
    }

    public class IdentityValidationFailedSignal : Signal<Error>
    {
        public class Trigger : TriggerBase
        {
        }
    }
}

namespace Melvevia.Signals
{
    public class GenericErrorSignal : Dalton.Signals.GenericErrorSignal
    {
    }

    public class InvalidCredentialsSignal : Dalton.Signals.InvalidCredentialsSignal
    {
    }

    public class IdentityAlreadyInUseSignal : Dalton.Signals.IdentityAlreadyInUseSignal
    {
    }

    public class IdentityValidationFailedSignal : Dalton.Signals.IdentityValidationFailedSignal
    {
    }
}

namespace Dalton
{
    public class DaltonCountrySettings
    {
        public bool RequiresParentalPermission;
        public string PrivacyUrl;
        public string TermsOfUseUrl;
    }

    // Binds the service and its signals under both names, one object per pair: Container.Install<DaltonInstaller>().
    public class DaltonInstaller : Installer
    {
        public override void InstallBindings()
        {
            Both<DaltonService, Melvevia.MelveviaService>();
            Both<Signals.GenericErrorSignal, Melvevia.Signals.GenericErrorSignal>();
            Both<Signals.InvalidCredentialsSignal, Melvevia.Signals.InvalidCredentialsSignal>();
            Both<Signals.IdentityAlreadyInUseSignal, Melvevia.Signals.IdentityAlreadyInUseSignal>();
            Both<Signals.IdentityValidationFailedSignal, Melvevia.Signals.IdentityValidationFailedSignal>();
            Container.BindSignal<Signals.IdentityNotFoundSignal>();
            Container.BindTrigger<Signals.GenericErrorSignal.Trigger>();
            Container.BindTrigger<Signals.IdentityNotFoundSignal.Trigger>();
            Container.BindTrigger<Signals.InvalidCredentialsSignal.Trigger>();
            Container.BindTrigger<Signals.IdentityAlreadyInUseSignal.Trigger>();
            Container.BindTrigger<Signals.IdentityValidationFailedSignal.Trigger>();
        }

        private void Both<TDalton, TMelvevia>() where TMelvevia : TDalton
        {
            Container.Bind<TDalton>().To<TMelvevia>().AsSingle();
            Container.Bind<TMelvevia>().AsSingle();
        }
    }
}

namespace Melvevia
{
    public class MelveviaService : Dalton.DaltonService
    {
        public MelveviaService(Dalton.Signals.GenericErrorSignal.Trigger genericError = null,
            Dalton.Signals.IdentityNotFoundSignal.Trigger identityNotFound = null,
            Dalton.Signals.InvalidCredentialsSignal.Trigger invalidCredentials = null,
            Dalton.Signals.IdentityAlreadyInUseSignal.Trigger identityInUse = null,
            Dalton.Signals.IdentityValidationFailedSignal.Trigger validationFailed = null)
            : base(genericError, identityNotFound, invalidCredentials, identityInUse, validationFailed)
        {
        }
    }

    public class MelveviaCountrySettings : Dalton.DaltonCountrySettings
    {
    }
}
