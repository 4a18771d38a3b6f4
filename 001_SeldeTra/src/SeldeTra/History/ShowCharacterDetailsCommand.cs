using Common.Content;
using Zenject;

namespace SeldeTra.History
{
    /// <summary>
    /// Command to launch the contact with detail page within Contact App.
    /// </summary>
    public class ShowCharacterDetailsCommand : Command<Character>
    {
    }
}
