using Common.Content;
using Zenject;

namespace SeldeTra.History
{
    /// <summary>
    /// Command to launch the map with a location marked within Map App.
    /// </summary>
    public class ShowMapLocationCommand : Command<MapLocation>
    {
    }
}
