using Common.Content;
using Zenject;

namespace SeldeTra.History
{
    /// <summary>
    /// Command to launch the sword with detail page within Sword Collection App.
    /// </summary>
    public class ShowSwordDetailsCommand : Command<Sword>
    {
    }
}
