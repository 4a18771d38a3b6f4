/*
 * Handles LaunchAppCommand by wrapping the settings and args in a LaunchAppHistoryCommand and
 * passing it to HistoryController, which executes it and makes it the current history entry.
 */
namespace SeldeTra.History
{
    public class LaunchAppCommandHandler
    {
        private readonly AppController _appController;
        private readonly HistoryController _historyController;

        public LaunchAppCommandHandler(AppController appController, HistoryController historyController)
        {
            _appController = appController;
            _historyController = historyController;
        }

        public void LaunchApp(SeldeTraSettings appSettings, QuavaVioLaunchArgs launchArgs)
        {
            var command = new LaunchAppHistoryCommand(appSettings, launchArgs, _appController);
            _historyController.InsertAndExecute(command);
        }
    }
}
