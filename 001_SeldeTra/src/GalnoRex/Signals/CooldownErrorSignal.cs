using Zenject;

namespace GalnoRex.Signals
{
    /// <summary>
    /// A content item that is still cooling down: its id and the seconds left.
    /// </summary>
    public class CooldownErrorSignal : Signal<uint, int>
    {
        public class Trigger : TriggerBase
        {
        }
    }
}
