/*
 * Zenject signal carrying one bool; its nested Trigger fires it.
 */
using Zenject;

namespace HomeOverlay
{
	public class ShowHomeButtonIndicatorSignal : Signal<bool>
	{
		public class Trigger : TriggerBase
		{
		}
	}
}
