// Stand-in: the Pipeline of Windows PowerShell (Commands, Invoke, InvokeAsync, StopAsync, StateChanged,
// Input, Output, Error, Dispose), which PowerShellStandard.Library does not declare; it runs its
// commands in the given runspace through PowerShell Standard's own PowerShell class.
using System.Collections.ObjectModel;
using System.Threading;

namespace System.Management.Automation.Runspaces
{
    public class Pipeline : IDisposable
    {
        private readonly PowerShell powerShell;

        internal Pipeline(Runspace runspace)
        {
            powerShell = PowerShell.Create();
            powerShell.Runspace = runspace;
            Error = new PipelineReader<object>();
            Input = new PipelineWriter();
            Output = new PipelineReader<PSObject>();
        }

        public event EventHandler<PipelineStateEventArgs> StateChanged;

        public PipelineWriter Input { get; private set; }

        /// <summary>
        /// The output of InvokeAsync.
        /// </summary>
        public PipelineReader<PSObject> Output { get; private set; }

        public CommandCollection Commands
        {
            get { return powerShell.Commands.Commands; }
        }

        /// <summary>
        /// The non-terminating errors of the last Invoke.
        /// </summary>
        public PipelineReader<object> Error { get; private set; }

        public Collection<PSObject> Invoke()
        {
            var results = powerShell.Invoke();
            foreach (var error in powerShell.Streams.Error)
            {
                Error.Add(error);
            }
            return results;
        }

        /// <summary>
        /// Runs the commands on a pool thread: the output goes to Output, then StateChanged tells
        /// Completed, or Failed with the exception.
        /// </summary>
        public void InvokeAsync()
        {
            ThreadPool.QueueUserWorkItem(state =>
            {
                try
                {
                    foreach (var result in Invoke())
                    {
                        Output.Add(result);
                    }

                    Output.OnDataReady();
                    OnStateChanged(PipelineState.Completed, null);
                }
                catch (Exception ex)
                {
                    OnStateChanged(PipelineState.Failed, ex);
                }
            });
        }

        public void StopAsync()
        {
            powerShell.BeginStop(null, null);
        }

        private void OnStateChanged(PipelineState state, Exception reason)
        {
            var handler = StateChanged;
            if (handler != null)
            {
                handler(this, new PipelineStateEventArgs(new PipelineStateInfo(state, reason)));
            }
        }

        public void Dispose()
        {
            powerShell.Dispose();
        }
    }
}
