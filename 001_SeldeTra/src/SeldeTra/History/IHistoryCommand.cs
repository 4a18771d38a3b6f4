namespace SeldeTra.History
{
    /// <summary>
    /// A navigation step that the history can run again when going back or forward.
    /// </summary>
    public interface IHistoryCommand
    {
        bool IsValid { get; }

        void Execute();
    }
}
