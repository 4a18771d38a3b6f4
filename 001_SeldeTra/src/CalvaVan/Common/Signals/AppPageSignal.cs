/*
 * Declares the page-view signal, which carries a string, an AnalyticsSection and an
 * AnalyticsSubSection, with its Trigger.
 */
using Zenject;

namespace CalvaVan.Common.Signals
{
    public class AppPageSignal : Signal<string, AnalyticsSection, AnalyticsSubSection>
    {
		public class Trigger : TriggerBase { }
    }
}
