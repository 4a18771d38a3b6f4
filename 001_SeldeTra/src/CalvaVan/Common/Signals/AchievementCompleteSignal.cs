/*
 * Zenject signal carrying a completed Achievement, with its Trigger for firing it.
 */
using Common.Content;
using Zenject;

namespace Common.Signals
{
    public class AchievementCompleteSignal : Signal<Achievement>
    {
        public class Trigger : TriggerBase
        {
        }
    }
}
