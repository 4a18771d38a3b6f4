/*
 * Zenject signal carrying a ContentType, with a nested Trigger to fire it.
 */
using Zenject;

namespace GalnoRex.Content
{
    public class ContentSyncSignal : Signal<ContentType>
    {
        public class Trigger : TriggerBase
        {
        }
    }
}
