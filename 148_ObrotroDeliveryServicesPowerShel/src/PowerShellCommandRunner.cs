/*
 * Runs one IPowerShellCommand at a time against the runspace held by its CommandRunnerFactory.
 * RunCommand turns the command text and parameters into a runspace Command, traces it and times
 * InvokeCommand. InvokeCommand builds a pipeline under the factory's shared lock, raises any
 * error-stream records as a PowerShellExecutionException, and otherwise hands the output to
 * command.SetResult. PowerShell runtime exceptions are logged and rewrapped with the command text.
 */
using System;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Management.Automation;
using System.Management.Automation.Runspaces;
using Obrotro.DeliveryServices.PowerShell.Command.Runner.Events;
using Obrotro.DeliveryServices.PowerShell.Command.Runner.Exceptions;
using Obrotro.DeliveryServices.PowerShell.Command.Runner.Helpers;
using Obrotro.DeliveryServices.PowerShell.Command.Runner.Properties;
using Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces;

namespace Obrotro.DeliveryServices.PowerShell.Command.Runner
{
    /// <summary>
    /// This class is used to run PowerShell commands
    /// </summary>
    public class PowerShellCommandRunner : ICommandRunner
    {
        /// <summary>
        /// The runspace is read from the factory on every call, not cached, so a runspace removed
        /// after a module is registered is recreated for the next command.
        /// </summary>
        private readonly CommandRunnerFactory runnerFactory;

        /// <summary>
        /// Instantiates the PowerShellCommandRunner object
        /// </summary>
        public PowerShellCommandRunner(CommandRunnerFactory factory)
        {
            runnerFactory = factory;
        }

        /// <summary>
        /// Takes a IPowerShellCommand object and gets it to invoke the command
        /// </summary>
        /// <param name="command">The command to run</param>
        public void RunCommand(IPowerShellCommand command)
        {
            var stopwatch = new Stopwatch();
            var powerShellCommand = new System.Management.Automation.Runspaces.Command(command.CommandText);
            // Parameters are copied before the try, so a failure here skips the RuntimeException
            // handling and the completion trace.
            PopulateCommandParameters(command, powerShellCommand);

            try
            {
                var commandDetails = new PowerShellCommandExecutionDetails
                {
                    Command = command.CommandText,
                    Parameters = command.ParametersText
                };
                CmdRunnerTraceHelper.Tracer.WriteInformation(commandDetails.ToString());

                // The timing also covers waiting for the shared lock and any runspace creation
                // inside the Runspace property.
                stopwatch.Start();
                InvokeCommand(command, powerShellCommand);
            }
            catch (RuntimeException ex)
            {
                CmdRunnerTraceHelper.Tracer.WriteError("Error running PowerShell Command: {0}, record {1}, position {2}.",
                    ex, ex.ErrorRecord, ShowPositionMessage(ex));
                // Only RuntimeException is rewrapped here; other exception types pass through
                // without this logging.
                var executionException = new PowerShellExecutionException(
                    string.Format(Resources.PowerShellCommandRunner_RunCommand_An_error_occured_running_the_command, command.CommandText), ex);
                CmdRunnerLogger.PowerShellCommandRunnerLogException(executionException);
                throw executionException;
            }
            finally
            {
                stopwatch.Stop();
                CmdRunnerTraceHelper.Tracer.WriteInformation("Completed '{0}' in {1} second(s).", command.CommandText, stopwatch.Elapsed.TotalSeconds);
            }
        }

        /// <summary>
        /// Gives the script position of the error, or an empty string when no invocation info
        /// exists.
        /// </summary>
        private static string ShowPositionMessage(RuntimeException ex)
        {
            if (ex.ErrorRecord != null && ex.ErrorRecord.InvocationInfo != null)
            {
                return ex.ErrorRecord.InvocationInfo.PositionMessage;
            }
            return string.Empty;
        }

        private static void PopulateCommandParameters(IPowerShellCommand command, System.Management.Automation.Runspaces.Command powerShellCommand)
        {
            foreach (var parameter in command.Parameters)
            {
                powerShellCommand.Parameters.Add(parameter.Key, parameter.Value);
            }
        }

        private void InvokeCommand(IPowerShellCommand command, System.Management.Automation.Runspaces.Command powerShellCommand)
        {
            Pipeline pipeline;
            Collection<PSObject> result;
            // This is the same lock the factory holds while creating, replacing or disposing the
            // runspace, so the runspace cannot change mid-pipeline and commands run one at a time.
            lock (CommandRunnerFactory.LockObject)
            {
                pipeline = runnerFactory.Runspace.CreatePipeline();
                try
                {
                    pipeline.Commands.Add(powerShellCommand);
                    // Non-terminating errors do not throw; they land in pipeline.Error and are
                    // checked next.
                    result = pipeline.Invoke();

                    if (pipeline.Error != null && pipeline.Error.Count > 0)
                    {
                        // All records are drained, but only the first becomes the inner message;
                        // with three errors only errorResults[0] is reported.
                        var errorResults = pipeline.Error.ReadToEnd();

                        var executionException = new PowerShellExecutionException
                            (
                            Resources.PowerShellCommandRunner_InvokeCommand_An_error_ocured_during_running_a_PowerShell_command,
                            new Exception(errorResults[0].ToString())
                            );
                        CmdRunnerLogger.PowerShellCommandRunnerLogException(executionException);
                        throw executionException;
                    }
                    // Results are set only when the error stream is empty.
                    command.SetResult(result);
                }
                finally
                {
                    if (pipeline != null)
                    {
                        // The finally block releases the pipeline whether Invoke succeeds, reports
                        // errors or throws.
                        pipeline.Dispose();
                    }
                }
            }
        }
    }
}
