// Stand-in for the Windows PowerShell hosting API: one command of a pipeline (a command name, or
// a script), with its parameters.
namespace System.Management.Automation.Runspaces
{
    public class Command
    {
        public Command(string command)
            : this(command, false)
        {
        }

        public Command(string command, bool isScript)
        {
            CommandText = command;
            IsScript = isScript;
            Parameters = new CommandParameterCollection();
        }

        public string CommandText { get; private set; }

        public bool IsScript { get; private set; }

        public CommandParameterCollection Parameters { get; private set; }
    }
}
