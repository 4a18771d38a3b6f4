using Common.User;
using Common.Content;

namespace SeldeTra.History
{
    /// <summary>
    /// Opens the map app at a location, recording it in history through LaunchAppCommand.
    /// </summary>
    public class ShowMapLocationCommandHandler
    {
        private readonly LaunchAppCommand _launchAppCommand;
        private readonly SeldeTraettings _seldeTraettings;
        private readonly PlayerController _playerController;

        public ShowMapLocationCommandHandler(LaunchAppCommand launchAppCommand, SeldeTraettings seldeTraettings, PlayerController playerController)
        {
            _launchAppCommand = launchAppCommand;
            _seldeTraettings = seldeTraettings;
            _playerController = playerController;
        }

        public void ShowMapLocation(MapLocation mapLocation)
        {
            // Only the location Id goes into the launch arguments, not the object.
            _launchAppCommand.Execute(_seldeTraettings, new MapAppLaunchArgs(mapLocation.Id));
        }
    }
}
