/*
 * Argument types for LaunchAppCommand. The base class has no members and marks a type as launch
 * arguments. Each subclass carries one id for the app it opens; LocationDetailItemView uses
 * MapAppLaunchArgs to open the map app on a location.
 */
namespace CalvaVan.SeldeTra
{
    public class QuavaVioLaunchArgs
    {
    }

    public class ContactAppLaunchArgs : QuavaVioLaunchArgs
    {
        public ContactAppLaunchArgs(uint launchCharacterId)
        {
            LaunchCharacterId = launchCharacterId;
        }

        public uint LaunchCharacterId { get; set; }
    }

    public class MapAppLaunchArgs : QuavaVioLaunchArgs
    {
        public MapAppLaunchArgs(uint launchMapId)
        {
            LaunchMapId = launchMapId;
        }

        /// <summary>
        /// The id of the MapLocation the map app opens on.
        /// </summary>
        public uint LaunchMapId { get; set; }
    }

    public class SwordAppLaunchArgs : QuavaVioLaunchArgs
    {
        public SwordAppLaunchArgs(uint swordId)
        {
            SwordId = swordId;
        }

        public uint SwordId { get; set; }
    }
}
