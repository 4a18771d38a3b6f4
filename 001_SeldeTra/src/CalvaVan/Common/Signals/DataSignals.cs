using Zenject;

namespace CalvaVan.Common.Signals
{
    /// <summary>
    /// This Signal is called when we open the details page for a CharacterDetailsViewedSignal
    /// </summary>
    public class CharacterDetailsViewedSignal : Zenject.Signal<Character>
    {
        public class Trigger : Zenject.Signal<Character>.TriggerBase
        {
        }
    }

    /// <summary>
    /// Fires when a character becomes unlocked.
    /// </summary>
    public class CharacterUnlockedSignal : Zenject.Signal<Character>
    {
        public class Trigger : Zenject.Signal<Character>.TriggerBase
        {
        }
    }

    /// <summary>
    /// This Signal is called when we open the details page for a SwordDetailsViewedSignal
    /// </summary>
    public class SwordDetailsViewedSignal : Zenject.Signal<Sword>
    {
        public class Trigger : Zenject.Signal<Sword>.TriggerBase
        {
        }
    }

    /// <summary>
    /// Fires when a map location details page opens.
    /// </summary>
    public class MapLocationDetailsViewedSignal : Zenject.Signal<MapLocation>
    {
        public class Trigger : Zenject.Signal<MapLocation>.TriggerBase
        {
        }
    }

    /// <summary>
    /// Carries the id of the location item that was found.
    /// </summary>
    public class MapLocationItemFoundSignal : Zenject.Signal<uint>
    {
        public class Trigger : Zenject.Signal<uint>.TriggerBase
        {
        }
    }
}
