/*
 * Sends each log entry to two sinks: the TraceSource given at construction and the static Logger
 * of the common logging library. LogMessage maps the MessageType severity to a TraceEventType
 * through a fixed table. It writes the message with the exception text appended to the trace
 * source, then passes the plain message and the exception separately to the common logger.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using Obrotro.DeliveryServices.Logging.Common;

namespace Obrotro.Web.DeliveryServicesProxy.Logging
{
    
	
	public class CommonLogger
    {
        private readonly TraceSource _traceSource;
        
        public CommonLogger(TraceSource traceSource)
        {
            _traceSource = traceSource;
        }
        public void LogMessage(short eventId, short categoryId, MessageType severity, Exception exception, String message)
        {
            // Concatenation uses the exception's ToString, so a non-null exception adds a newline
            // and its full text. With a null exception, the message is traced alone.
            var trace = message + ((exception != null) ? "\n" + exception : "");
			_traceSource.TraceEvent(TraceMessageType[severity], eventId, trace);
            Obrotro.DeliveryServices.Logging.Common.Logger.LogMessage(eventId,categoryId,severity,exception,message);
        }


        /// <summary>
        /// Critical and Debug have no TraceEventType of their own, so they become Error and
        /// Information. A severity missing from this table makes the indexer in LogMessage throw
        /// before either sink is written.
        /// </summary>
        private static readonly IDictionary<MessageType, TraceEventType> TraceMessageType = new Dictionary<MessageType, TraceEventType>
                                                                                                {
                                                                                                    {MessageType.Critical,TraceEventType.Error},
                                                                                                    {MessageType.Error,TraceEventType.Error},
                                                                                                    {MessageType.Informational,TraceEventType.Information},
                                                                                                    {MessageType.Debug,TraceEventType.Information},
                                                                                                    {MessageType.Warning,TraceEventType.Warning}
                                                                                                };
        
    }

}
