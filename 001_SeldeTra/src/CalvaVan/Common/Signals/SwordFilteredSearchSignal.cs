/*
 * Declares a signal carrying a single string, with a nested Trigger that fires it.
 */
using Zenject;

namespace CalvaVan.Common.Signals
{
    public class SwordFilteredSearchSignal : Signal<string>
    {
		public class Trigger : TriggerBase { }
    }
}
