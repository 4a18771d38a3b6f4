/*
 * Zenject signal carrying a uint value, with a nested trigger for firing.
 */
using Zenject;

namespace Common.Signals
{
    public class AdventureJobStartedSignal : Signal<uint>
    {
        public class Trigger : TriggerBase { }
    }
}
