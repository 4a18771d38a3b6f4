/*
 * Opens the sword collection app at a sword's detail page by firing LaunchAppCommand with the
 * sword app settings, which HistoryInstaller binds only for this handler, and the sword's id.
 */
using Common.Content;

namespace SeldeTra.History
{
    public class ShowSwordDetailsCommandHandler
    {
        private readonly LaunchAppCommand _launchAppCommand;
        private readonly SeldeTraSettings _seldeTraSettings;

        public ShowSwordDetailsCommandHandler(LaunchAppCommand launchAppCommand, SeldeTraSettings seldeTraSettings)
        {
            _launchAppCommand = launchAppCommand;
            _seldeTraSettings = seldeTraSettings;
        }

        public void ShowSwordDetails(Sword sword)
        {
            _launchAppCommand.Execute(_seldeTraSettings, new SwordAppLaunchArgs(sword.Id));
        }
    }
}
