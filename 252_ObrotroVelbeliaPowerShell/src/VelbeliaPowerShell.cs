using System;
using System.Collections.ObjectModel;
using System.Management.Automation;
using System.Management.Automation.Host;
using System.Management.Automation.Runspaces;
using Obrotro.Velbelia.Common;

namespace Obrotro.Velbelia.PowerShell
{
    /// <summary>
    /// A basic wrapper class for PowerShell usage in VELBELIA.
    /// </summary>
    public class VelbeliaPowerShell : IVelbeliaPowerShell
    {
        /// <summary>
        /// One runspace is opened in the constructor and reused by every command this instance
        /// executes, so commands share session state such as imported modules.
        /// </summary>
        Runspace _runspace;
        PSHost _host;
        Exception _lastException;

        /// <summary>
        /// Gets or sets a method to handle progress changes from a running PowerShell command.
        /// </summary>
        public Action<int, string> ProgressChanged { get; set; }


        /// <summary>
        /// Allows the safe running of PowerShell commands.
        /// </summary>
        public VelbeliaPowerShell()
        {
            // The host has to exist before the runspace, because the runspace is created on it;
            // progress reported through the host comes back to this instance.
            _host = new VelbeliaPowerShellHost(this);
            _runspace = RunspaceFactory.CreateRunspace(_host);
            _runspace.Open();
        }


        /// <summary>
        /// Generates a command that can be execute by the shell.
        /// </summary>
        /// <param name="commandName">The name of the command to run.</param>
        /// <returns>The generated PowerShell command object.</returns>
        public VelbeliaPSCommand Command(string commandName)
        {
            return new VelbeliaPSCommand(this, commandName);
        }


        /// <summary>
        /// Executes a command in the VelbeliaPowerShell shell.
        /// </summary>
        /// <param name="command">The VelbeliaPSCommand object containing the command to run and the parameters to send to it.</param>
        /// <returns>The results from PowerShell, formatted for easier access. See VelbeliaPSResult for more information.</returns>
        public VelbeliaPSResult ExecuteCommand(VelbeliaPSCommand command)
        {
            // This is cleared first so that an exception from an earlier run cannot mark this run
            // as failed.
            _lastException = null;
            Pipeline pipeline = _runspace.CreatePipeline();
            VelbeliaPSResult results = new VelbeliaPSResult();
            // Success starts out true and is only set to false when HasErrors finds error records
            // or a caught exception.
            results.Success = true;
            Collection<PSObject> output;

            // The only cleanup here is disposing the pipeline. Exceptions that SafeInvoke does not
            // catch still propagate to the caller.
            try
            {
                // Iterate through the command structure to generate a pipeline.
                AddCommand(command, pipeline);

                // Output is executed here...
                output = SafeInvoke(pipeline);

                // Manage the output of the execution. We allow two processes - normal and error.
                results.SetRawOutput(output);

                // When SafeInvoke caught an exception, output is an empty collection, so the
                // caller's Output is empty and its ThrownException is set.
                if (HasErrors(pipeline))
                {
                    results.Success = false;

                    // ReadToEnd drains the error reader, so the records can only be read once.
                    // They are copied into the result before the pipeline is disposed.
                    if (pipeline.Error.Count > 0)
                    {
                        // Outputs the error to a string. 
                        results.Error = pipeline.Error.ReadToEnd();
                    }

                    // PowerShell may throw an exception that doesn't populate the above error result.
                    results.ThrownException = _lastException;
                }
            }
            finally
            {
                if (pipeline != null)
                {
                    pipeline.Dispose();
                }
            }

            pipeline = null;
            return results;
        }


        /// <summary>
        /// Indirectly handles progress changes from PowerShell to the ProgressChanged event handler.
        /// </summary>
        /// <param name="record">The ProgressRecord that has the details of the pending action.</param>
        public void SetProgress(ProgressRecord record)
        {
            if (ProgressChanged != null)
            {
                ProgressChanged(record.PercentComplete, record.Activity);
            }
        }


        /// <summary>
        /// Destroys the PowerShell instance and frees any resources used by it.
        /// </summary>
        public void Dispose()
        {
            this.Dispose(true);
        }


        /// <summary>
        /// Destroys the PowerShell instance and frees any resources used by it depending on the dispose mode.
        /// </summary>
        protected virtual void Dispose(bool disposeMode)
        {
            // The runspace is closed whatever disposeMode is. Calling Dispose a second time
            // throws, because the field is already null.
            _runspace.Close();
            _runspace = null;
        }


        /// <summary>
        /// Recursively reads the VelbeliaPSCommand structure to populate a pipeline.
        /// </summary>
        /// <param name="velbeliaCmd">The current command object (or sub-command) in the structure.</param>
        /// <param name="pipeline">The pipeline to populate.</param>
        private void AddCommand(VelbeliaPSCommand velbeliaCmd, Pipeline pipeline)
        {
            // The upstream command is added first, so the pipeline runs from the first command in
            // the chain to this one. For example, with A.PipeTo("B"), A is added before B.
            if (velbeliaCmd.UpstreamCommand != null)
            {
                AddCommand(velbeliaCmd.UpstreamCommand, pipeline);
            }

            // The name is passed through as a command name; it is not treated as script text.
            Command cmd = new Command(velbeliaCmd.Name);

            foreach (var entry in velbeliaCmd.Parameters)
            {
                cmd.Parameters.Add(entry.Key, entry.Value);
            }

            pipeline.Commands.Add(cmd);
        }


        /// <summary>
        /// Invokes the given pipeline with some try/catch protection to avoid crashing due to exceptions.
        /// </summary>
        /// <param name="pipeline">The pipeline to execute.</param>
        /// <returns>The output of the pipeline, or an empty collection of PSObjects in the case of an exception.</returns>
        private Collection<PSObject> SafeInvoke(Pipeline pipeline)
        {
            try
            {
                // Only the four exception types below are caught and recorded for the caller. Any
                // other exception escapes from ExecuteCommand.
                return pipeline.Invoke();
            }
            catch (CommandNotFoundException ex)
            {
                _lastException = ex;
            }
            catch (CmdletInvocationException ex)
            {
                _lastException = ex;
            }
            catch (ParameterBindingException ex)
            {
                // A bad parameter value was provided.
                _lastException = ex;
            }
            catch (System.Threading.ThreadStartException ex)
            {
                // PowerShell can't start in a thread for some reason.
                _lastException = ex;
            }

            // Default if an exception occurs.
            return new Collection<PSObject>();
        }


        /// <summary>
        /// Determines if the pipeline has errors (only normal, non-terminating errors).
        /// </summary>
        /// <param name="pipeline">The pipeline to check.</param>
        /// <returns>True if the pipeline has any errors; false otherwise.</returns>
        private bool HasErrors(Pipeline pipeline)
        {
            // && binds tighter than ||, so a recorded exception counts as an error even when
            // pipeline.Error is null.
            return (pipeline.Error != null && pipeline.Error.Count > 0 ||
                    _lastException != null);
        }


    }
}
