/*
 * Opens the map app at a given location by firing LaunchAppCommand with the map app settings and
 * the location's id, so the launch is recorded in history.
 */
using Common.User;
using Common.Content;

namespace SeldeTra.History
{
    public class ShowMapLocationCommandHandler
    {
        private readonly LaunchAppCommand _launchAppCommand;
        private readonly SeldeTraSettings _seldeTraSettings;
        private readonly PlayerController _playerController;

        public ShowMapLocationCommandHandler(LaunchAppCommand launchAppCommand, SeldeTraSettings seldeTraSettings, PlayerController playerController)
        {
            _launchAppCommand = launchAppCommand;
            _seldeTraSettings = seldeTraSettings;
            _playerController = playerController;
        }

        public void ShowMapLocation(MapLocation mapLocation)
        {
            // The settings come from the map-only binding in HistoryInstaller.
            _launchAppCommand.Execute(_seldeTraSettings, new MapAppLaunchArgs(mapLocation.Id));
        }
    }
}
