/*
 * Signal carrying a MapLocation, fired through its nested Trigger when a MapLocationView cell
 * comes into focus.
 */
using CalvaVan.Common;
using Zenject;

namespace CalvaVan.Assets.Scripts.SeldeTra.MapApp
{
    public class LocationFocusSignal : Signal<MapLocation>
    {
        public class Trigger : TriggerBase
        {
        }
    }
}
