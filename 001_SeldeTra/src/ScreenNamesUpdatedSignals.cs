/*
 * Zenject signal with no payload, plus the Trigger that fires it.
 */
using Zenject;

public class ScreenNamesUpdatedSignals : Signal
{
    public class Trigger : TriggerBase
    {
    }
}
