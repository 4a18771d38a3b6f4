/*
 * Zenject signal with no payload, and the trigger that fires it.
 */
using Zenject;

namespace Common.Signals
{
    public class PlayerJobsUpdatedSignal : Signal
    {
        public class Trigger : TriggerBase { }
    }
}
