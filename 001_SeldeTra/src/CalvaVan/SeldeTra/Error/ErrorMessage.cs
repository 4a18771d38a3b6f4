/*
 * Immutable pair of a short error message and the full error text. A null message becomes empty,
 * and whitespace around the message is trimmed.
 */
namespace CalvaVan.SeldeTra.Error
{
    public sealed class ErrorMessage
    {
        private readonly string _message;
        private readonly string _fullError;

        public ErrorMessage(string message, string fullError)
        {
            message = message ?? string.Empty;
            _message = message.Trim();
            // The full error text is stored as given, including null.
            _fullError = fullError;
        }

        public string FullError
        {
            get { return _fullError; }
        }

        public string Message
        {
            get { return _message; }
        }
    }
}
