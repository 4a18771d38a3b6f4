using CalvaVan.SeldeTra.Achievements;
using Zenject;

namespace CalvaVan.Common.Signals
{
    /// <summary>
    /// Payload is the completed Achievement.
    /// </summary>
    public class AchievementCompleteSignal : Signal<Achievement>
    {
        public class Trigger : TriggerBase
        {
        }
    }
}
