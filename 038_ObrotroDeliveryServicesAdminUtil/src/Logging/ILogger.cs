/*
 * Defines logging at error, warning and info levels in two sets of methods: one takes an event ID
 * with each entry, and the Trace methods take only a message or an exception.
 */
using System;

namespace Obrotro.DeliveryServices.Admin.Utils.Logging
{
    /// <summary>
    /// General logging log api to write to eventlog 
    /// </summary>
    public interface ILogger
    {
        void LogException(Exception ex, string message, int eventId);        
        void Error(string message, int eventId);
        void Warning(string message, int eventId);
        void Info(string message, int eventId);
        void TraceError(string message);
        void TraceInfo(string message);
        void TraceException(Exception exception, string message);
        void TraceWarning(string message);      
    }
}
