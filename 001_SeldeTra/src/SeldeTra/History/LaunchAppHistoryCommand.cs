/*
 * History entry that relaunches one app with fixed launch arguments. Executing it, the first time
 * or on a back or forward step, calls AppController.LaunchQuavaVio with the stored values.
 */
namespace SeldeTra.History
{
    public class LaunchAppHistoryCommand : IHistoryCommand
    {
        private readonly SeldeTraSettings _quavaVio;
        private readonly QuavaVioLaunchArgs _launchArgs;
        private readonly AppController _appController;

        public LaunchAppHistoryCommand(SeldeTraSettings quavaVio, QuavaVioLaunchArgs launchArgs, AppController appController)
        {
            _quavaVio = quavaVio;
            _launchArgs = launchArgs;
            _appController = appController;
        }

        public bool IsValid => true;

        public void Execute()
        {
            _appController.LaunchQuavaVio(_quavaVio, _launchArgs);
        }

        /// <summary>
        /// Debug text: the settings asset name with the launch args in quotes.
        /// </summary>
        public override string ToString()
        {
            return $"(({_quavaVio.name} '{_launchArgs}'))";
        }
    }
}
