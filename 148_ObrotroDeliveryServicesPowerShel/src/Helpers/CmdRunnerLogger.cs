using System;
using Obrotro.DeliveryServices.Logging.Attributes;
using Obrotro.DeliveryServices.Logging.Common;
using System.Management.Automation;
using System.Text;

namespace Obrotro.DeliveryServices.PowerShell.Command.Runner.Helpers
{
    /// <summary>
    /// Contains Log Ids and methods for the Command Runner DLL
    /// </summary>
    [LoggingConstantsClass]
    public static class CmdRunnerLogger
    {
        /// <summary>
        /// LogId for PowerShell Command Runner
        /// </summary>
        [LoggingCategory("PowerShell Command Runner")]
        public const short CommandRunner = 2850;

        /// <summary>
        /// Used to log exceptions
        /// </summary>
        public const short RunException = 1;

        /// <summary>
        /// Pass in an exception that occured somewhere in the PowerShell
        /// Command Runner. 
        /// It will be analysed and added to the event log.
        /// </summary>
        /// <param name="exception">Exception that needs to be logged</param>
        public static void PowerShellCommandRunnerLogException(Exception exception)
        {
            // An empty localised message means only the exception text goes into the event
            // message.
            PowerShellCommandRunnerLogException(exception, string.Empty);
        }

        /// <summary>
        /// Pass in an exception that occured somewhere in the PowerShell
        /// Command Runner. 
        /// It will be analysed and added to the event log.
        /// </summary>
        /// <param name="exception">Exception that needs to be logged</param>
        /// <param name="localisedMessage">Localised message describing exception</param>
        public static void PowerShellCommandRunnerLogException( Exception exception, string localisedMessage )
        {
            // Traced first so the error is recorded even when event logging fails.
            CmdRunnerTraceHelper.Tracer.WriteError("Error running PowerShell Command: {0}", exception);

            try
            {
                Logger.LogMessage( RunException, CommandRunner, MessageType.Error
                                  , exception, FormatMessage( exception, localisedMessage ) );
            }
            catch( Exception ex )
            {
                // Logging failures are swallowed so callers go on to throw their original
                // exception.
                CmdRunnerTraceHelper.Tracer.WriteError("Unable to log message to the EventLog: {0}", ex);
            }
        }

        private static string FormatMessage(Exception exception, string localisedMessage )
        {
            StringBuilder stringBuilder = new StringBuilder();

            if ( !string.IsNullOrEmpty(localisedMessage) )
            {
                // Appended without a line break, so the exception message follows on the same
                // line.
                stringBuilder.Append(localisedMessage);
            }

            stringBuilder.AppendLine( exception.Message );
            // Only the direct inner exception is checked. RunCommand wraps a RuntimeException one
            // level down, so its error record message is added.
            RuntimeException runtimeException = exception.InnerException as RuntimeException;
            if( runtimeException != null )
            {
                // PowerShell runtime errors are added to the exception.
                stringBuilder.AppendLine( runtimeException.ErrorRecord.Exception.Message );
            }

            return stringBuilder.ToString();
        }
    }
}
