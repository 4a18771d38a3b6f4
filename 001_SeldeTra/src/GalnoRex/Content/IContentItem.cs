namespace GalnoRex.Content
{
    /// <summary>
    /// A content item the player can own: locked items need an unlock first.
    /// </summary>
    public interface IContentItem
    {
        uint Id { get; }
        bool Locked { get; }
    }
}
