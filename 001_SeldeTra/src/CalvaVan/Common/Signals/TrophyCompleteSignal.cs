/*
 * Zenject signal carrying a completed Trophy, with its Trigger for firing it.
 */
using Common.Content;
using Zenject;

namespace Common.Signals
{
    public class TrophyCompleteSignal : Signal<Trophy>
    {
        public class Trigger : TriggerBase
        {
        }
    }
}
