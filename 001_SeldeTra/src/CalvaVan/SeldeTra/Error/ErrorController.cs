/*
 * Collects backend and network errors reported through signals, and launches the error app for
 * each one. Errors queue in _errors until GetErrors hands back a copy and empties the queue, so
 * each error is returned once. ErrorMainView reads them in its Start.
 */
using System.Collections.Generic;
using GalnoRex;
using GalnoRex.Signals;
using SeldeTra.History;
using CalvaVan.Common;


namespace CalvaVan.SeldeTra.Error
{
    public class ErrorController
    {
        private readonly LaunchAppCommand _launchAppCommand;
        /// <summary>
        /// App settings entry that both handlers pass to LaunchAppCommand.
        /// </summary>
        private readonly SeldeTraSettings _errorApp;

        private readonly List<ErrorMessage> _errors;

        public ErrorController(
            LaunchAppCommand launchAppCommand,
            AppSettings appSettings,
            NetworkErrorSignal networkErrorSignal,
            BackendErrorSignal backendErrorSignal)
        {
            _launchAppCommand = launchAppCommand;
            _errorApp = appSettings.ErrorApp;

            _errors = new List<ErrorMessage>();

            backendErrorSignal.Event += HandleBackendError;
            networkErrorSignal.Event += HandleNetworkError;
        }

        /// <summary>
        /// Returns a snapshot and clears the queue; a second call with no new errors returns an
        /// empty list.
        /// </summary>
        public IEnumerable<ErrorMessage> GetErrors()
        {
            var errors = new List<ErrorMessage>(_errors);
            _errors.Clear();

            return errors;
        }

        private void HandleBackendError(ErrorResponseVO error, string fullError)
        {
            _errors.Add(new ErrorMessage(error.message, fullError));
            // Every error relaunches the error app; errors that arrive before the view reads them
            // are all listed together by that view.
            _launchAppCommand.Execute(_errorApp, null);
        }

        private void HandleNetworkError(string message, string fullError)
        {
            _errors.Add(new ErrorMessage(message, fullError));
            _launchAppCommand.Execute(_errorApp, null);
        }
    }
}
