/*
 * Runs a PowerShell script asynchronously in its own runspace and collects one string per output
 * object. The constructor opens the runspace, and Start launches the pipeline. Output arrives
 * through DataReady into a buffer. The pipeline's final state sets Items and Succeeded, or
 * Exception, before Completed is raised, and Dispose releases pipeline and runspace.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Management.Automation.Runspaces;

namespace Obrotro.GroupPolicy.Schema
{
    public sealed class SelectObjectPowerShellHost : IDisposable
    {
        public SelectObjectPowerShellHost(string script)
        {
            if (script == null)
                throw new ArgumentNullException("script");

            _script = script;
            // The runspace stays open from here until Dispose.
            _runspace = RunspaceFactory.CreateRunspace();
            _runspace.Open();
        }

        public ObservableCollection<object> Items { get; private set; }
        public bool Succeeded { get; private set; }

        void _pipeline_Output_DataReady(object sender, EventArgs e)
        {
            var pipelineReader = (PipelineReader<System.Management.Automation.PSObject>)sender;
            // Drains every buffered object; each adds the string form of its first property's
            // value, so an object whose first property holds "SRV1" adds "SRV1".
            foreach (var output in pipelineReader.Read(pipelineReader.Count))
            {
                _temporaryList.Add(output.Properties.First().Value.ToString());
            }
        }
        
        void _pipeline_StateChanged(object sender, PipelineStateEventArgs e)
        {
            switch(e.PipelineStateInfo.State)
            {
                case PipelineState.Completed:
                    // Items is set only on completion, so callers receive the whole buffered list
                    // at once.
                    Items = _temporaryList;
                    Succeeded = true;
                    OnCompleted();
                    break;
                case PipelineState.Failed:
                case PipelineState.Stopped:
                    // Succeeded stays false here; states other than Completed, Failed and Stopped
                    // raise nothing.
                    Exception = e.PipelineStateInfo.Reason;
                    OnCompleted();
                    break;
            }
        }

        public Exception Exception { get; private set; }

        public void Start()
        {
            if (_pipeline != null)
                throw new InvalidOperationException();

            // If the runspace is not open, Start does nothing and Completed is never raised.
            if (_runspace.RunspaceStateInfo.State == RunspaceState.Opened)
            {
                _pipeline = _runspace.CreatePipeline();
                _pipeline.Commands.AddScript(_script);
                // Closing input lets the script run without waiting for piped input.
                _pipeline.Input.Close();
                _pipeline.StateChanged += _pipeline_StateChanged;
                _pipeline.Output.DataReady += _pipeline_Output_DataReady;
                _pipeline.InvokeAsync();
            }
        }

        public event EventHandler<EventArgs> Completed;
        private void OnCompleted()
        {
            if (Completed == null)
                return;

            Completed(this, EventArgs.Empty);
        }

        public void Stop()
        {
            // Valid only after Start has created the pipeline.
            if (_pipeline == null)
                throw new InvalidOperationException();

            _pipeline.StopAsync();
        }

        public void Dispose()
        {
            if (_pipeline != null)
                _pipeline.Dispose();

            if (_runspace != null)
                _runspace.Dispose();
        }

        private string _script;
        private Runspace _runspace;
        private Pipeline _pipeline;
        private ObservableCollection<object> _temporaryList = new ObservableCollection<object>();
    }
}
