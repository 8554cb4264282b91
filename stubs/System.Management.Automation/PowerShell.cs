// Stand-in for the Windows PowerShell hosting API: runs its commands, piped first to last, in its
// runspace (see Pipeline); the errors that do not end the run are left in Streams.Error.
using System.Collections.ObjectModel;
using System.Management.Automation.Runspaces;

namespace System.Management.Automation
{
    public sealed class PowerShell : IDisposable
    {
        private PowerShell()
        {
            Commands = new PSCommand();
            Streams = new PSDataStreams();
        }

        public Runspace Runspace { get; set; }

        public PSCommand Commands { get; private set; }

        public PSDataStreams Streams { get; private set; }

        public static PowerShell Create()
        {
            return new PowerShell();
        }

        public Collection<PSObject> Invoke()
        {
            if (Runspace == null || !Runspace.IsOpen)
            {
                throw new InvalidOperationException("The runspace is not open.");
            }
            Streams.Error.Clear();
            var pipeline = new Pipeline(Runspace, Commands.Commands);
            try
            {
                return pipeline.Invoke();
            }
            finally
            {
                foreach (object record in pipeline.Error.ReadToEnd())
                {
                    Streams.Error.Add((ErrorRecord)record);
                }
            }
        }

        public void Dispose()
        {
        }
    }
}
