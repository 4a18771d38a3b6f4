/*
 * Collects backend and network errors as ErrorMessage entries and launches the error app for each
 * one. The error screen drains the queue through GetErrors, which returns the errors gathered so
 * far and empties the list. Subscriptions to both error signals are made in the constructor and
 * removed in Dispose.
 */
using System;
using System.Collections.Generic;
using GalnoRex;
using GalnoRex.Signals;
using SeldeTra.History;
using RestSharp;

namespace SeldeTra.ErrorApp
{
    public class ErrorController : IDisposable
    {
        private readonly LaunchAppCommand _launchAppCommand;
        private readonly NetworkErrorSignal _networkErrorSignal;
        private readonly BackendErrorSignal _backendErrorSignal;
        private readonly SeldeTraSettings _errorApp;
        private readonly List<ErrorMessage> _errors;

        public ErrorController(LaunchAppCommand launchAppCommand, AppSettings appSettings, NetworkErrorSignal networkErrorSignal, BackendErrorSignal backendErrorSignal)
        {
            _launchAppCommand = launchAppCommand;
            _errorApp = appSettings.ErrorApp;
            _errors = new List<ErrorMessage>();
            
            _networkErrorSignal = networkErrorSignal;
            _backendErrorSignal = backendErrorSignal;
            
            _backendErrorSignal.Event += HandleBackendError;
            _networkErrorSignal.Event += HandleNetworkError;
        }

        public void Dispose()
        {
            _backendErrorSignal.Event -= HandleBackendError;
            _networkErrorSignal.Event -= HandleNetworkError ;
        }
        
        public IEnumerable<ErrorMessage> GetErrors()
        {
            // A copy is returned because the list is cleared straight after. For example, with two
            // queued errors both are returned, and the next call returns none until another
            // arrives.
            var current = new List<ErrorMessage>(_errors);
            _errors.Clear();
            return current;
        }

        private void HandleBackendError(ErrorResponseVO error, string fullError, IRestResponse response)
        {
            _errors.Add(new ErrorMessage(error.message, fullError, error.code, response));
            _launchAppCommand.Execute(_errorApp, null);
        }

        private void HandleNetworkError(string message, string fullError, IRestResponse response)
        {
            // Network errors carry no code, so an empty code is stored and the view falls back to
            // the status description or the message.
            _errors.Add(new ErrorMessage(message, fullError, string.Empty, response));
            _launchAppCommand.Execute(_errorApp, null);
        }
    }
}
