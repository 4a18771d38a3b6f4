/*
 * Parameterless Zenject signal, with its trigger, fired by HistoryController after each history
 * change.
 */
using Zenject;

namespace SeldeTra.History
{
    public class HistoryUpdatedSignal : Signal
    {
        public class Trigger : Signal.TriggerBase
        {
        }
    }
}
