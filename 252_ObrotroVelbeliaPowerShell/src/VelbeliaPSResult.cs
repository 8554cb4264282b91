using System;
using System.Collections.ObjectModel;
using System.Management.Automation;
using System.Management.Automation.Runspaces;

namespace Obrotro.Velbelia.PowerShell
{
    /// <summary>
    /// Holds what one execution produced: a success flag, the copied output, error records and any
    /// caught exception.
    /// </summary>
    public class VelbeliaPSResult
    {
        Collection<VelbeliaPSObject> _safeOutput = new Collection<VelbeliaPSObject>();

        /// <summary>
        /// Constructs a ResultObject that has performed a PowerShell command/pipe, that holds the output and success of the operation.
        /// </summary>
        public VelbeliaPSResult()
        {
            // A result that has never been filled in reports success with empty output and no
            // errors.
            this.Success = true;
            _safeOutput = new Collection<VelbeliaPSObject>();
            this.Error = new Collection<object>();
        }


        /// <summary>
        /// Indicates whether or not the results of this execution failed. Will _always_ be set if a PowerShell command was executed.
        /// </summary>
        public bool Success { get; set; }


        /// <summary>
        /// Gets a collection of VelbeliaPSObjects after being copied from the normal PowerShell result.
        /// </summary>
        public Collection<VelbeliaPSObject> Output { get { return _safeOutput; } }


        /// <summary>
        /// Gets or sets the error(s) from the result of the operation.
        /// </summary>
        public Collection<object> Error { get; set; }


        /// <summary>
        /// Any exception that was thrown during the execution.
        /// </summary>
        public Exception ThrownException { get; set; }


        /// <summary>
        /// Helper method to set the contents from the execution of a VelbeliaPSCommand. This method will copy the output and clear the existing one.
        /// </summary>
        /// <param name="output">The output generated from the execution of a VelbeliaPSCommand.</param>
        public void SetRawOutput(Collection<PSObject> output)
        {
            // Calling this again replaces the earlier output instead of adding to it.
            _safeOutput.Clear();

            // Each PSObject is wrapped, not converted, so property reads still go through the
            // original object.
            foreach (PSObject obj in output)
            {
                _safeOutput.Add(new VelbeliaPSObject(obj));
            }
        }
    }
}
