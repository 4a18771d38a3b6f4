/*
 * Declares a Zenject signal taking a uint, and its trigger class.
 */
using Zenject;

namespace Common.Signals
{
    public class PlayerJobCompletedSignal : Signal<uint>
    {
        public class Trigger : TriggerBase { }
    }
}
