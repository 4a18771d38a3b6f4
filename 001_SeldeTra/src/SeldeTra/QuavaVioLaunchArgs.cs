/*
 * An empty base type gives launch signals and events one parameter type. Each subclass carries a
 * single uint id chosen at construction; for example, LocationDetailItemView builds
 * MapAppLaunchArgs from its location id.
 */
namespace SeldeTra {
    public class QuavaVioLaunchArgs { }

    public class ContactAppLaunchArgs : QuavaVioLaunchArgs {

        public uint LaunchCharacterId { get; set;}

        public ContactAppLaunchArgs(uint launchCharacterId) {
            LaunchCharacterId = launchCharacterId;
        }

    }

    public class MapAppLaunchArgs : QuavaVioLaunchArgs{

        public uint LaunchMapId { get; set;}

        public MapAppLaunchArgs(uint launchMapId) {
            LaunchMapId = launchMapId;
        }

    }

    public class SwordAppLaunchArgs : QuavaVioLaunchArgs{

        public uint SwordId { get; set;}

        public SwordAppLaunchArgs(uint swordId) {
            SwordId = swordId;
        }

    }
}
