/*
 * Runs an action command through the session's action service, waits for it to finish, and reports
 * the outcome as true or false. On failure it also keeps an error message that GetLastError
 * returns.
 */
using System;
using System.Threading.Tasks;
using Welvalia.MCom.ConnectionLayer.Util;
using Welvalia.MCom.Internal;
using Welvalia.MCom.SpsMonitoring;
using Welvalia.Sculi;

namespace Welvalia.MCom.MComSculi.Impl.Action
{
    public class SculiActionProviderWrapper
    {
        private readonly IActionService _actionService;
        /// <summary>
        /// Holds the message of the most recent failed ExecuteAction call. Successful calls leave
        /// it unchanged.
        /// </summary>
        private String _lastError = "";

        public SculiActionProviderWrapper(ICommunicationSession communicationSession)
        {
            _actionService = communicationSession.GetActionService();
        }

        public bool ExecuteAction(string axCommand)
        {
            Task<int> task = null;

            try
            {
                task = _actionService.WriteActionAsync(axCommand, true);
                // Waiting here makes the call synchronous. A faulted task throws an
                // AggregateException, which the catch below handles.
                task.Wait();
                return true;
            }
            catch(Exception e)
            {
                _lastError = "";
                // If the write call threw before returning a task, task is still null, so the
                // generic text is stored instead of the task's first inner exception message.
                _lastError = task != null ? task.Exception.InnerException.Message : "Unknown error";
                return false;
            }
        }

        public String GetLastError()
        {
            return _lastError;
        }

    }
}
