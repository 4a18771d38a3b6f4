using Common.Content;

namespace SeldeTra.History
{
    /// <summary>
    /// Opens a sword's detail page in the sword collection app, recorded in history.
    /// </summary>
    public class ShowSwordDetailsCommandHandler
    {
        private readonly LaunchAppCommand _launchAppCommand;
        private readonly SeldeTraettings _seldeTraettings;

        public ShowSwordDetailsCommandHandler(LaunchAppCommand launchAppCommand, SeldeTraettings seldeTraettings)
        {
            _launchAppCommand = launchAppCommand;
            _seldeTraettings = seldeTraettings;
        }

        public void ShowSwordDetails(Sword sword)
        {
            // Passes the sword Id only.
            _launchAppCommand.Execute(_seldeTraettings, new SwordAppLaunchArgs(sword.Id));
        }
    }
}
