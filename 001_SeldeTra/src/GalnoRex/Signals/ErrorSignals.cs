using RestSharp;
using Zenject;

namespace GalnoRex.Signals
{
    /// <summary>
    /// No answer, or an HTTP error without a server error: the message, the full error text and the
    /// response.
    /// </summary>
    public class NetworkErrorSignal : Signal<string, string, IRestResponse>
    {
        public class Trigger : TriggerBase
        {
        }
    }

    /// <summary>
    /// An error the server reports in its answer, with the answer's body and the response.
    /// </summary>
    public class BackendErrorSignal : Signal<ErrorResponseVO, string, IRestResponse>
    {
        public class Trigger : TriggerBase
        {
        }
    }
}
