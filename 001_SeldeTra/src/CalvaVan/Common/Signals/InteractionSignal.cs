/*
 * Declares the interaction signal, which carries a name, an AnalyticsSection and a key/value
 * payload dictionary, with its Trigger.
 */
using System.Collections.Generic;
using Zenject;

namespace CalvaVan.Common.Signals
{
    public class InteractionSignal : Signal<string, AnalyticsSection, Dictionary<string, object>>
    {
        public class Trigger : TriggerBase { }
    }
}
