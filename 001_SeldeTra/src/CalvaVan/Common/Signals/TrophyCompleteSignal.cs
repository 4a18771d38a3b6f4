using CalvaVan.SeldeTra.TrophiesApp;
using Zenject;

namespace CalvaVan.Common.Signals
{
    /// <summary>
    /// Payload is the completed Trophy.
    /// </summary>
    public class TrophyCompleteSignal : Signal<Trophy>
    {
        public class Trigger : TriggerBase
        {
        }
    }
}
