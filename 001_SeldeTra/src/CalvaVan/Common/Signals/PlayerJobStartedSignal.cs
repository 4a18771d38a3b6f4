/*
 * Zenject signal with one uint argument and a matching nested trigger.
 */
using Zenject;

namespace Common.Signals
{
    public class PlayerJobStartedSignal : Signal<uint>
    {
        public class Trigger : TriggerBase { }
    }
}
