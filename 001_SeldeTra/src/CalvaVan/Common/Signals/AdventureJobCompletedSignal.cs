/*
 * Zenject signal with a uint payload, plus its nested trigger type.
 */
using Zenject;

namespace Common.Signals
{
    public class AdventureJobCompletedSignal : Signal<uint>
    {
        public class Trigger : TriggerBase { }
    }
}
