/*
 * Implements the logger interface with empty methods, so every log and trace call is dropped.
 * Passing it to Logger.SetLogger silences all output from the shared Logger calls.
 */
using System;

namespace Obrotro.DeliveryServices.Admin.Utils.Logging
{
    public class NullLogger : ILogger
    {
        public void LogException(Exception ex, string message, int eventId)
        {
            
        }

        public void Error(string message, int eventId)
        {
            
        }

        public void Warning(string message, int eventId)
        {
            
        }

        public void Info(string message, int eventId)
        {
            
        }

        public void TraceError(string message)
        {
            
        }

        public void TraceInfo(string message)
        {
            
        }

        public void TraceException(Exception exception, string message)
        {
            
        }

        public void TraceWarning(string message)
        {
            
        }
    }
}
