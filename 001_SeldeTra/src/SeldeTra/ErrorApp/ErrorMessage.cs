/*
 * Immutable holder for an error reported to the app: a trimmed message, the full error text, an
 * optional code and the optional REST response it came from, with an HTTP status taken from that
 * response.
 */
using System;
using System.Net;
using JetBrains.Annotations;
using RestSharp;

namespace SeldeTra.ErrorApp
{
    public sealed class ErrorMessage
    {
        readonly string _message;
        readonly string _fullError;
        private readonly IRestResponse _response;
        private readonly string _code;

        public ErrorMessage(string message, string fullError, [CanBeNull] string errorCode, [CanBeNull] IRestResponse response)
        {
            // A null message becomes empty so Trim cannot throw; surrounding whitespace is then
            // removed.
            message = message ?? String.Empty;
            _message = message.Trim();
            _code = errorCode;
            _fullError = fullError;
            _response = response;
        }

        public string FullError
        {
            get { return _fullError; }
        }

        public string Message
        {
            get { return _message; }
        }

        public string Code
        {
            get { return _code; }
        }

        [CanBeNull]
        public IRestResponse Response
        {
            get { return _response; }
        }

        public HttpStatusCode HttpCode
        {
            // With no response the status falls back to OK, so OK alone does not prove a response
            // arrived.
            get { return _response?.StatusCode ?? HttpStatusCode.OK; }
        }
    }
}
