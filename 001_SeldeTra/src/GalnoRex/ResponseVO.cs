namespace GalnoRex
{
    /// <summary>
    /// The one shape of every server answer: the result in data, the events it caused, and on
    /// failure the server's error.
    /// </summary>
    public class ResponseVO<T> : EventsResponseVO
    {
        public T data { get; set; }
        public ErrorResponseVO error;
    }

    /// <summary>
    /// An error the server reports; message is shown to the player, code tells the kind.
    /// </summary>
    public class ErrorResponseVO
    {
        public string message;
        public string code;
    }
}
