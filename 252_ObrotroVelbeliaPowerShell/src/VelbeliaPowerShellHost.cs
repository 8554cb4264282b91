using System;
using System.Management.Automation;
using System.Management.Automation.Host;

namespace Obrotro.Velbelia.PowerShell
{
    /// <summary>
    /// The host of the runspace that VelbeliaPowerShell runs its commands in; the progress that
    /// the commands report goes back to that shell.
    /// </summary>
    internal class VelbeliaPowerShellHost : PSHost
    {
        private readonly ProgressUserInterface _ui;

        public VelbeliaPowerShellHost(VelbeliaPowerShell shell)
        {
            _ui = new ProgressUserInterface(shell);
        }

        public override string Name
        {
            get { return "VelbeliaPowerShellHost"; }
        }

        public override PSHostUserInterface UI
        {
            get { return _ui; }
        }

        private class ProgressUserInterface : PSHostUserInterface
        {
            private readonly VelbeliaPowerShell _shell;

            public ProgressUserInterface(VelbeliaPowerShell shell)
            {
                _shell = shell;
            }

            public override void WriteProgress(long sourceId, ProgressRecord record)
            {
                _shell.SetProgress(record);
            }
        }
    }
}
