using Zenject;

namespace SeldeTra.History
{
    /// <summary>
    /// Command to launch any app within MagiSeldeTra.
    /// Launching an app through this command will automatically
    /// add the request to the history stack.
    /// </summary>
    public class LaunchAppCommand : Command<SeldeTraSettings, QuavaVioLaunchArgs>
    {
    }
}
