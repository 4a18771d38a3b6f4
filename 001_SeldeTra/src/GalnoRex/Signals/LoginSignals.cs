/*
 * Signals without values: LoggedIn fires once the player state is synced, LoggedOut before
 * sign-out.
 */
using Zenject;

namespace GalnoRex.Signals
{
    public class LoggedInSignal : Signal
    {
        public class Trigger : TriggerBase
        {
        }
    }

    public class LoggedOutSignal : Signal
    {
        public class Trigger : TriggerBase
        {
        }
    }
}
